<%@ Page Language="C#" Inherits="LPWASInterface.LPWASEditActivation" %>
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
				<tr><td class="LabelBack"><asp:Label ID="lblModuleId" runat="server" /></td><td><asp:Label ID="lblModuleIdTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblKeytype" runat="server" /></td><td><asp:Label ID="lblKeytypeTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblTheKey" runat="server" /></td><td><asp:Label ID="lblTheKeyTxt" runat="server" /> <a href="LicenseView.aspx?id=<%= HttpUtility.UrlEncode(hfIdWASActivation.Value) %>"><%= MKLanguageCollection.LanguageCollection.getTextForID(((LpWeb.LPWebFrontend)Session["LPWebFrontend"]).Language, 390) %></a></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblTries" runat="server" /></td><td><asp:Label ID="lblTriesTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblMaxTries" runat="server" /></td><td><asp:TextBox ID="tbMaxTries" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblIsLocked" runat="server" /></td><td><asp:CheckBox ID="chkIsLocked" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblCheckLicenceDays" runat="server" /></td><td><asp:TextBox ID="tbCheckLicenceDays" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblCancelCheck" runat="server" /></td><td><asp:CheckBox ID="chkCancelCheckLic" runat="server" onclick="CancelLicenceCheck(this, 'tbCheckLicenceDays')" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblNotice" runat="server" /></td><td><asp:TextBox ID="tbNotice" runat="server" TextMode="MultiLine" Rows="4" Columns="50" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblExternalGroup" runat="server" /></td><td><asp:Label ID="lblExternalGroupTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblExternalId" runat="server" /></td><td><asp:Label ID="lblExternalIdTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblCustomernameAct" runat="server" /></td><td><asp:Label ID="lblCustomernameActTxt" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblEmailAct" runat="server" /></td><td><asp:HyperLink ID="hlEmailAct" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblModified" runat="server" /></td><td><asp:Label ID="lblModifiedTxt" runat="server" /> <asp:HyperLink ID="hlModifiedBy" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblCreated" runat="server" /></td><td><asp:Label ID="lblCreatedTxt" runat="server" /> <asp:HyperLink ID="hlCreatedBy" runat="server" /></td></tr>
				<tr><td></td><td><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> <asp:LinkButton ID="lbCancel" runat="server" CausesValidation="false" OnClick="lbCancel_Click" /></td></tr>
			</table>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr id="TRCheckDeactGrid" runat="server"><td><p><asp:Label ID="LabelStatusCD" runat="server" /></p>
					<asp:GridView ID="GridViewCheckDeactivate" runat="server" OnPageIndexChanging="GridViewCheckDeactivate_PageIndexChanging" OnSorting="GridViewCheckDeactivate_Sorting" OnRowCommand="GridViewCheckDeactivate_RowCommand" /></td></tr>
				<tr id="TRRequestGrid" runat="server"><td><p><asp:Label ID="LabelStatusRequests" runat="server" /></p>
					<asp:GridView ID="GridViewRequests" runat="server" OnPageIndexChanging="GridViewRequests_PageIndexChanging" OnSorting="GridViewRequests_Sorting" /></td></tr>
			</table>
			<asp:HiddenField ID="hfIdWASActivation" runat="server" />
			<asp:HiddenField ID="hfPageCount" runat="server" />
		</td>
	</tr>
</table>
</form>
</body>
</html>
