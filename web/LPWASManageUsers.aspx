<%@ Page Language="C#" Inherits="LPWASInterface.LPWASManageUsers" %>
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
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /></p>
			<p><asp:HyperLink ID="hlNewUser" runat="server" /></p>
			<asp:GridView ID="GridViewManageUsers" runat="server" OnPageIndexChanging="GridViewManageUsers_PageIndexChanging" OnSorting="GridViewManageUsers_Sorting" />
			<p><asp:HyperLink ID="hlNewUser2" runat="server" NavigateUrl="LPWASManageUser.aspx?option=new&amp;PI=0" /></p>
		</td>
	</tr>
</table>
</form>
</body>
</html>
