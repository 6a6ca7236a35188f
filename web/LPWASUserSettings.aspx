<%@ Page Language="C#" Inherits="LPWASInterface.LPWASUserSettings" AutoEventWireup="false" %>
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
			<h3><asp:Label ID="lblHeader" runat="server" /><asp:Label ID="lblUser" runat="server" /></h3>
			<asp:DropDownList ID="ddlUsers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUsers_SelectedIndexChanged" />
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /><asp:Label ID="lblInfo" runat="server" CssClass="Info" /></p>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr><td class="RequiredLabelBack"><asp:Label ID="lblGridItemsCount" runat="server" /></td><td><asp:TextBox ID="TextBoxGridItemsCount" runat="server" /> <asp:RequiredFieldValidator ID="rfvGridItemsCount" runat="server" ControlToValidate="TextBoxGridItemsCount" Display="Dynamic" CssClass="Error" /></td><td><asp:Label ID="LabelHelpGridItemsCount" runat="server" /><asp:Label ID="LabelHelpDataAmount" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblDateFormat" runat="server" /></td><td><asp:DropDownList ID="DropDownListDateFormat" runat="server" /></td><td><asp:Label ID="LabelHelpDateFormat" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblLanguage" runat="server" /></td><td><asp:DropDownList ID="ddlLanguages" runat="server" /></td><td><asp:Label ID="LabelHelpFontSize" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblDefaultProject" runat="server" /></td><td><asp:DropDownList ID="ddlDefaultProject" runat="server" /></td><td></td></tr>
			</table>
			<p><span class="RequiredLabelBack">&nbsp;&nbsp;&nbsp;</span> <asp:Label ID="lblReqInfo" runat="server" /></p>
			<p><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> &nbsp; <asp:LinkButton ID="lbCancel" runat="server" CausesValidation="false" OnClick="lbCancel_Click" /></p>
			<p><asp:HyperLink ID="hlChangePassword" runat="server" /><br /><asp:HyperLink ID="hlCustomizeViewAndModifyScreen" runat="server" /></p>
		</td>
	</tr>
</table>
</form>
</body>
</html>
