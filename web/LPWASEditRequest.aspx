<%@ Page Language="C#" Inherits="LPWASInterface.LPWASEditRequest" %>
<%@ Register TagPrefix="uc" TagName="Header" Src="header.ascx" %>
<%@ Register TagPrefix="uc" TagName="Tabs" Src="LPWASTabulators.ascx" %>
<%@ Register TagPrefix="uc" TagName="Sidebar" Src="LPWASSidebar.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<title>LPWAS</title>
	<link rel="stylesheet" type="text/css" href="pagecontent/css/lpwas.css" />
	<script type="text/javascript" src="pagecontent/js/viewandmodify.js"></script>
</head>
<body>
<form id="FormEditActivation" runat="server">
<uc:Header id="header" runat="server" />
<uc:Tabs id="tabs" runat="server" />
<table width="100%" cellpadding="0" cellspacing="0" border="0">
	<tr valign="top">
		<td><uc:Sidebar id="sidebar" runat="server" /></td>
		<td class="Content" width="100%">
			<div class="PageHeader"><asp:Image ID="ImageView" runat="server" ImageUrl="pagecontent/img/view.gif" /> <asp:Label ID="LabelViewHeader" runat="server" /></div>
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /></p>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr><td class="LabelBack"><asp:Label ID="lblProjectname" runat="server" /></td><td><asp:Label ID="lblProjectnameTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblLicenceId" runat="server" /></td><td><asp:Label ID="lblLicenceIdTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblEmail" runat="server" /></td><td><asp:HyperLink ID="hlEmail" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblTheKey" runat="server" /></td><td><asp:HyperLink ID="hlTheKey" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblCustomername" runat="server" /></td><td><asp:Label ID="lblCustomernameTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblModuleId" runat="server" /></td><td><asp:Label ID="lblModuleIdTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblIPAddresse" runat="server" /></td><td><asp:Label ID="lblIPAddresseTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblRequesttype" runat="server" /></td><td><asp:Label ID="lblRequesttypeTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblResult" runat="server" /></td><td><asp:Label ID="lblResultTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblRequestTime" runat="server" /></td><td><asp:Label ID="lblRequestTimeTxt" runat="server" /></td></tr>
				<tr><td colspan="2"><h3><asp:Label ID="lblActivationHeader" runat="server" /></h3></td></tr>
				<tr id="TRActivation1" runat="server"><td class="LabelBack"><asp:Label ID="lblTries" runat="server" /></td><td><asp:Label ID="lblTriesTxt" runat="server" /></td></tr>
				<tr id="TRActivation2" runat="server"><td class="LabelBack"><asp:Label ID="lblKeytype" runat="server" /></td><td><asp:Label ID="lblKeytypeTxt" runat="server" /></td></tr>
				<tr id="TRActivation5" runat="server"><td class="LabelBack"><asp:Label ID="lblMaxTries" runat="server" /></td><td><asp:TextBox ID="tbMaxTries" runat="server" /> <asp:Label ID="lblIsLocked" runat="server" /> <asp:CheckBox ID="chkIsLocked" runat="server" /></td></tr>
				<tr id="TRActivation6" runat="server"><td class="LabelBack"><asp:Label ID="lblCheckLicenceDays" runat="server" /></td><td><asp:TextBox ID="tbCheckLicenceDays" runat="server" /> <asp:Label ID="lblCancelCheck" runat="server" /> <asp:CheckBox ID="chkCancelCheckLic" runat="server" onclick="CancelLicenceCheck(this, 'tbCheckLicenceDays')" /></td></tr>
				<tr id="TRActivation7" runat="server"><td class="LabelBack"><asp:Label ID="lblNotice" runat="server" /></td><td><asp:TextBox ID="tbNotice" runat="server" TextMode="MultiLine" Rows="4" Columns="50" /></td></tr>
				<tr id="TRActivation8" runat="server"><td class="LabelBack"><asp:Label ID="lblExternalGroup" runat="server" /></td><td><asp:Label ID="lblExternalGroupTxt" runat="server" /> <asp:Label ID="lblExternalId" runat="server" /> <asp:Label ID="lblExternalIdTxt" runat="server" /></td></tr>
				<tr id="TRActivation9" runat="server"><td class="LabelBack"><asp:Label ID="lblCustomernameAct" runat="server" /></td><td><asp:Label ID="lblCustomernameActTxt" runat="server" /> <asp:Label ID="lblEmailAct" runat="server" /> <asp:HyperLink ID="hlEmailAct" runat="server" /></td></tr>
				<tr id="TRActivation10" runat="server"><td class="LabelBack"><asp:Label ID="lblModified" runat="server" /></td><td><asp:Label ID="lblModifiedTxt" runat="server" /> <asp:HyperLink ID="hlModifiedBy" runat="server" /></td></tr>
				<tr id="TRActivation11" runat="server"><td class="LabelBack"><asp:Label ID="lblCreated" runat="server" /></td><td><asp:Label ID="lblCreatedTxt" runat="server" /> <asp:HyperLink ID="hlCreatedBy" runat="server" /></td></tr>
				<tr id="TRActivation12" runat="server"><td></td><td><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> <asp:LinkButton ID="lbCancel" runat="server" CausesValidation="false" OnClick="lbCancel_Click" /></td></tr>
			</table>
			<table id="tblAnswers" runat="server" cellpadding="3" cellspacing="0" border="0">
				<tr><td><p><asp:Label ID="LabelStatusAnswers" runat="server" /></p>
					<asp:GridView ID="GridViewAnswers" runat="server" OnPageIndexChanging="GridViewAnswers_PageIndexChanging" OnSorting="GridViewAnswers_Sorting" /></td></tr>
			</table>
			<table id="tblInstCodes" runat="server" cellpadding="3" cellspacing="0" border="0">
				<tr><td><p><asp:Label ID="LabelStatusInstCodes" runat="server" /></p>
					<asp:GridView ID="GridViewInstCodes" runat="server" OnPageIndexChanging="GridViewInstCodes_PageIndexChanging" OnSorting="GridViewInstCodes_Sorting" /></td></tr>
			</table>
			<asp:HiddenField ID="hfPageCount" runat="server" />
			<asp:TextBox ID="tbIDWASActivation" runat="server" style="display:none" />
		</td>
	</tr>
</table>
</form>
</body>
</html>
