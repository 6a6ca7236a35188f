<%@ Page Language="C#" Inherits="LPWASInterface.LPWASManageUser" %>
<%@ Register TagPrefix="uc" TagName="Header" Src="header.ascx" %>
<%@ Register TagPrefix="uc" TagName="Tabs" Src="LPWASTabulators.ascx" %>
<%@ Register TagPrefix="uc" TagName="Sidebar" Src="LPWASSidebar.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<title>LPWAS</title>
	<link rel="stylesheet" type="text/css" href="pagecontent/css/lpwas.css" />
	<script type="text/javascript">
	// Asks the question in the text box q; on OK sets the flag box d that Page_Load acts on.
	function LPWASConfirm(q, d) {
		if (!confirm(document.getElementById(q).value)) return false;
		document.getElementById(d).value = 'true';
		return true;
	}
	</script>
</head>
<body>
<form id="FormTools" runat="server">
<uc:Header id="header" runat="server" />
<uc:Tabs id="tabs" runat="server" />
<table width="100%" cellpadding="0" cellspacing="0" border="0">
	<tr valign="top">
		<td><uc:Sidebar id="sidebar" runat="server" /></td>
		<td class="Content" width="100%">
			<div class="PageHeader"><asp:Image ID="imgTool" runat="server" ImageUrl="pagecontent/img/tools.gif" /> <asp:Label ID="lblToolHeader" runat="server" /></div>
			<p><asp:Label ID="lblInformation" runat="server" /></p>
			<h3><asp:Label ID="lblHeader" runat="server" /></h3>
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /><asp:Label ID="lblInfo" runat="server" CssClass="Info" /></p>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr><td class="RequiredLabelBack"><asp:Label ID="lblLastName" runat="server" /></td><td><asp:TextBox ID="tbLastName" runat="server" /></td>
					<td class="LabelBack"><asp:Label ID="lblAdminUser" runat="server" /></td><td><asp:CheckBox ID="chkAdminUser" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblFirstName" runat="server" /></td><td><asp:TextBox ID="tbFirstName" runat="server" /></td>
					<td class="LabelBack"><asp:Label ID="lblViewAndModify" runat="server" /></td><td><asp:CheckBox ID="chkViewAndModify" runat="server" /></td></tr>
				<tr><td class="RequiredLabelBack"><asp:Label ID="lblAlias" runat="server" /></td><td><asp:TextBox ID="tbAlias" runat="server" /></td>
					<td class="LabelBack"><asp:Label ID="lblCanTools" runat="server" /></td><td><asp:CheckBox ID="chkCanTools" runat="server" /></td></tr>
				<tr><td class="RequiredLabelBack"><asp:Label ID="lblUsername" runat="server" /></td><td><asp:TextBox ID="tbUsername" runat="server" /></td>
					<td class="LabelBack"><asp:Label ID="lblCreateKeys" runat="server" /></td><td><asp:CheckBox ID="chkCreateKeys" runat="server" /></td></tr>
				<tr><td class="RequiredLabelBack"><asp:Label ID="lblEMail" runat="server" /></td><td><asp:TextBox ID="tbEmail" runat="server" /></td>
					<td class="LabelBack"><asp:Label ID="lblReports" runat="server" /></td><td><asp:CheckBox ID="chkReports" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblLanguage" runat="server" /></td><td><asp:DropDownList ID="ddlLanguages" runat="server" /></td>
					<td class="LabelBack"><asp:Label ID="lblActive" runat="server" /></td><td><asp:CheckBox ID="chkActive" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblDefaultProject" runat="server" /></td><td><asp:DropDownList ID="ddlDefaultProject" runat="server" /></td>
					<td class="LabelBack"><asp:Label ID="lblLastLogin" runat="server" /></td><td><asp:Label ID="lblLastLoginTxt" runat="server" /></td></tr>
			</table>
			<p><span class="RequiredLabelBack">&nbsp;&nbsp;&nbsp;</span> <asp:Label ID="lblReqInfo" runat="server" /></p>
			<p><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> &nbsp;
				<asp:LinkButton ID="lbDelete" runat="server" OnClick="lbDelete_Click" OnClientClick="return LPWASConfirm('DeleteQuestion', 'DoDelete');" /> &nbsp;
				<asp:LinkButton ID="lbCancel" runat="server" OnClick="lbCancel_Click" /> &nbsp;
				<img id="imgResetPassword" runat="server" src="pagecontent/img/forgetpassword.gif" alt="" />
				<asp:LinkButton ID="lbResetPassword" runat="server" OnClick="lbResetPassword_Click" OnClientClick="return LPWASConfirm('ResetQuestion', 'DoReset');" /></p>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr id="TableLinks" runat="server">
					<td><asp:HyperLink ID="hlUserSettings2" runat="server" /></td>
					<td><asp:HyperLink ID="hlChangePassword" runat="server" /></td>
					<td><asp:HyperLink ID="hlCustomizeViewAndModifyScreen" runat="server" /></td>
				</tr>
			</table>
			<div style="display:none">
				<asp:TextBox ID="DeleteQuestion" runat="server" /><asp:TextBox ID="DoDelete" runat="server" />
				<asp:TextBox ID="ResetQuestion" runat="server" /><asp:TextBox ID="DoReset" runat="server" />
			</div>
			<asp:HiddenField ID="hfPageCount" runat="server" /><asp:HiddenField ID="hfUserId" runat="server" />
		</td>
	</tr>
</table>
</form>
</body>
</html>
