<%@ Page Language="C#" Inherits="LPWASInterface.LPWASEmailSettings" %>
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
			<h3><asp:Label ID="lblHeader" runat="server" /></h3>
			<p><asp:Label ID="lblError" runat="server" /></p>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr><td class="LabelBack"><asp:Label ID="lblServer" runat="server" /></td><td><asp:TextBox ID="tbServer" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblPort" runat="server" /></td><td><asp:TextBox ID="tbPort" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblAccount" runat="server" /></td><td><asp:TextBox ID="tbAccount" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblPassword" runat="server" /></td><td><asp:TextBox ID="tbPassword" runat="server" TextMode="Password" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblRepetition" runat="server" /></td><td><asp:TextBox ID="tbRepetition" runat="server" TextMode="Password" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblSender" runat="server" /></td><td><asp:TextBox ID="tbSender" runat="server" /></td></tr>
			</table>
			<asp:HiddenField ID="hfTmp" runat="server" />
			<p><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> &nbsp; <asp:LinkButton ID="lbCancel" runat="server" CausesValidation="false" OnClick="lbCancel_Click" /></p>
		</td>
	</tr>
</table>
</form>
</body>
</html>
