<%@ Page Language="C#" Inherits="LPWASInterface.LPWASViewAndModify" %>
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
<form id="FormViewAndModify" runat="server">
<uc:Header id="header" runat="server" />
<uc:Tabs id="tabs" runat="server" />
<table width="100%" cellpadding="0" cellspacing="0" border="0">
	<tr valign="top">
		<td><uc:Sidebar id="sidebar" runat="server" /></td>
		<td class="Content" width="100%">
			<div class="PageHeader"><asp:Image ID="ImageView" runat="server" ImageUrl="pagecontent/img/view.gif" /> <asp:Label ID="LabelViewHeader" runat="server" /></div>
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /></p>
			<p><asp:Label ID="LabelStatus" runat="server" /></p>
			<asp:GridView ID="GridViewViewAndModify" runat="server" OnPageIndexChanging="GridViewViewAndModify_PageIndexChanging" OnSorting="GridViewViewAndModify_Sorting" />
		</td>
	</tr>
</table>
</form>
<div id="InfoBoxPlaceholder"></div>
</body>
</html>
