<%@ Page Language="C#" Inherits="LPWASInterface.LPWASRestartService" AutoEventWireup="false" %>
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
			<p><asp:Button ID="ButtonRestart" runat="server" /></p>
		</td>
	</tr>
</table>
</form>
</body>
</html>
