<%@ Page Language="C#" Inherits="LPWASInterface.LPWASDisplayFields" %>
<%@ Register TagPrefix="uc" TagName="Header" Src="header.ascx" %>
<%@ Register TagPrefix="uc" TagName="Tabs" Src="LPWASTabulators.ascx" %>
<%@ Register TagPrefix="uc" TagName="Sidebar" Src="LPWASSidebar.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<title>LPWAS</title>
	<link rel="stylesheet" type="text/css" href="pagecontent/css/lpwas.css" />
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
			<asp:DropDownList ID="ddlUsers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUsers_SelectedIndexChanged" />
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /><asp:Label ID="lblInfo" runat="server" CssClass="Info" /></p>
			<h3><asp:Label ID="lblHeaderAct" runat="server" /><asp:Label ID="lblUser" runat="server" /></h3>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr><td><asp:CheckBox ID="chkCheckLicenceDays" runat="server" /> <asp:Label ID="lblCheckLicenceDays" runat="server" /></td><td><asp:CheckBox ID="chkExternalGroup" runat="server" /> <asp:Label ID="lblExternalGroup" runat="server" /></td><td><asp:CheckBox ID="chkIsLocked" runat="server" /> <asp:Label ID="lblIsLocked" runat="server" /></td></tr>
				<tr><td><asp:CheckBox ID="chkMaxTries" runat="server" /> <asp:Label ID="lblMaxTries" runat="server" /></td><td><asp:CheckBox ID="chkProjectnameAct" runat="server" /> <asp:Label ID="lblProjectnameAct" runat="server" /></td><td><asp:CheckBox ID="chkEntrykey" runat="server" /> <asp:Label ID="lblEntrykey" runat="server" /></td></tr>
				<tr><td><asp:CheckBox ID="chkExternalID" runat="server" /> <asp:Label ID="lblExternalID" runat="server" /></td><td><asp:CheckBox ID="chkKeytype" runat="server" /> <asp:Label ID="lblKeytype" runat="server" /></td><td><asp:CheckBox ID="chkModuleIDAct" runat="server" /> <asp:Label ID="lblModuleIDAct" runat="server" /></td></tr>
				<tr><td><asp:CheckBox ID="chkTries" runat="server" /> <asp:Label ID="lblTries" runat="server" /></td><td><asp:CheckBox ID="chkCustomerNameAct" runat="server" /> <asp:Label ID="lblCustomerNameAct" runat="server" /></td><td><asp:CheckBox ID="chkEmailAct" runat="server" /> <asp:Label ID="lblEmailAct" runat="server" /></td></tr>
				<tr><td><asp:CheckBox ID="chkCreated" runat="server" /> <asp:Label ID="lblCreated" runat="server" /></td></tr>
			</table>
			<h3><asp:Label ID="lblHeader" runat="server" /><asp:Label ID="lblUser2" runat="server" /></h3>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr><td><asp:CheckBox ID="chkCustomername" runat="server" /> <asp:Label ID="lblCustomername" runat="server" /></td><td><asp:CheckBox ID="chkFileDate" runat="server" /> <asp:Label ID="lblFileDate" runat="server" /></td><td><asp:CheckBox ID="chkLicenceID" runat="server" /> <asp:Label ID="lblLicenceID" runat="server" /></td></tr>
				<tr><td><asp:CheckBox ID="chkOEMname" runat="server" /> <asp:Label ID="lblOEMname" runat="server" /></td><td><asp:CheckBox ID="chkRequesttype" runat="server" /> <asp:Label ID="lblRequesttype" runat="server" /></td><td><asp:CheckBox ID="chkEMail" runat="server" /> <asp:Label ID="lblEMail" runat="server" /></td></tr>
				<tr><td><asp:CheckBox ID="chkFileVersion" runat="server" /> <asp:Label ID="lblFileVersion" runat="server" /></td><td><asp:CheckBox ID="chkLPVersion" runat="server" /> <asp:Label ID="lblLPVersion" runat="server" /></td><td><asp:CheckBox ID="chkProjectname" runat="server" /> <asp:Label ID="lblProjectname" runat="server" /></td></tr>
				<tr><td><asp:CheckBox ID="chkResult" runat="server" /> <asp:Label ID="lblResult" runat="server" /></td><td><asp:CheckBox ID="chkTheKey" runat="server" /> <asp:Label ID="lblTheKey" runat="server" /></td><td><asp:CheckBox ID="chkIPAddress" runat="server" /> <asp:Label ID="lblIPAddress" runat="server" /></td></tr>
				<tr><td><asp:CheckBox ID="chkModuleID" runat="server" /> <asp:Label ID="lblModuleID" runat="server" /></td><td><asp:CheckBox ID="chkRequestTime" runat="server" /> <asp:Label ID="lblRequestTime" runat="server" /></td><td><asp:CheckBox ID="chkRunNo" runat="server" /> <asp:Label ID="lblRunNo" runat="server" /></td></tr>
			</table>
			<p><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> &nbsp; <asp:LinkButton ID="lbCancel" runat="server" OnClick="lbCancel_Click" /></p>
			<p><asp:HyperLink ID="hlChangePassword" runat="server" /><br /><asp:HyperLink ID="hlUserSettings2" runat="server" /></p>
		</td>
	</tr>
</table>
</form>
</body>
</html>
