<%@ Page Language="C#" Inherits="LPWASInterface.LPWASCreateAdditionalKey" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc" TagName="Header" Src="header.ascx" %>
<%@ Register TagPrefix="uc" TagName="Tabs" Src="LPWASTabulators.ascx" %>
<%@ Register TagPrefix="uc" TagName="Sidebar" Src="LPWASSidebar.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<title>LPWAS</title>
	<link rel="stylesheet" type="text/css" href="pagecontent/css/lpwas.css" />
	<script type="text/javascript" src="pagecontent/js/lpwasmodules.js"></script>
</head>
<body>
<form id="frmCreateAdditionalKey" runat="server">
<uc:Header id="header" runat="server" />
<uc:Tabs id="tabs" runat="server" />
<table width="100%" cellpadding="0" cellspacing="0" border="0">
	<tr valign="top">
		<td><uc:Sidebar id="sidebar" runat="server" /></td>
		<td class="Content" width="100%">
			<div class="PageHeader"><asp:Image ID="imgTool" runat="server" ImageUrl="pagecontent/img/tools.gif" /> <asp:Label ID="lblToolHeader" runat="server" /></div>
			<p><asp:Label ID="lblInformation" runat="server" /></p>
			<h3><asp:Label ID="lblHeader" runat="server" /></h3>
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /></p>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr><td class="RequiredLabelBack"><asp:Label ID="lblProjectname" runat="server" /></td><td><asp:DropDownList ID="ddlProjects" runat="server" onchange="LPWASProjectChange(this.value)" /></td></tr>
				<tr id="trModule" runat="server"><td class="RequiredLabelBack"><asp:Label ID="lblModuleID" runat="server" /></td><td><asp:DropDownList ID="ddlModules" runat="server" onchange="LPWASSelectionChange()" /></td></tr>
				<tr><td class="RequiredLabelBack"><asp:Label ID="lblRegistrationName" runat="server" /></td><td><asp:TextBox ID="tbRegistrationName" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblOrderID" runat="server" /></td><td><asp:TextBox ID="tbOrderID" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblLicences" runat="server" /></td><td><asp:TextBox ID="tbLicences" runat="server" Text="0" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblAdditionalDays" runat="server" /></td><td><asp:TextBox ID="tbAdditionalDays" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblValidUntilDay" runat="server" /></td><td><asp:TextBox ID="tbValidUntilDay" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblForceOnlineCheck" runat="server" /></td><td><asp:CheckBox ID="chkForceOnlineCheck" runat="server" /></td></tr>
				<tr><td class="RequiredLabelBack"><asp:Label ID="lblInstCode" runat="server" /></td><td><asp:DropDownList ID="ddlInstCodeTypes" runat="server" onchange="LPWASSelectionChange()" /> <asp:TextBox ID="tbInstCode" runat="server" MaxLength="8" Width="90px" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblDemoversion" runat="server" /></td><td><asp:DropDownList ID="ddlDemoversion" runat="server" /></td></tr>
			</table>
			<p><span class="RequiredLabelBack">&nbsp;&nbsp;&nbsp;</span> <asp:Label ID="lblReqInfo" runat="server" /></p>
			<p><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> &nbsp; <asp:LinkButton ID="lbCancel" runat="server" CausesValidation="false" OnClick="lbCancel_Click" /></p>
			<p class="Keys"><asp:Label ID="lblKeys" runat="server" /></p>
			<p><asp:HyperLink ID="hlEmailLink" runat="server" /></p>
		</td>
	</tr>
</table>
</form>
<script type="text/javascript">
// A new project refills the module and installation-code-type lists (DetermineModules answers
// "<modules>#<types>"); the choice in either list is kept in the session for the postback.
function LPWASProjectChange(project) {
	LPWASCreateAdditionalKey.DetermineModules(project, function (res) {
		if (!res.value) return;
		var parts = res.value.split('#');
		document.getElementById('trModule').style.display = LPWASFillList(document.getElementById('ddlModules'), parts[0]) == 1 ? 'none' : '';
		LPWASFillList(document.getElementById('ddlInstCodeTypes'), parts[1]);
	});
}
function LPWASSelectionChange() {
	LPWASCreateAdditionalKey.SelectionChange(document.getElementById('ddlModules').value, document.getElementById('ddlInstCodeTypes').value, function (res) { });
}
</script>
</body>
</html>
