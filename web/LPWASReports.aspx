<%@ Page Language="C#" Inherits="LPWASInterface.LPWASReports" AutoEventWireup="false" %>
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
<form id="FormReports" runat="server">
<uc:Header id="header" runat="server" />
<uc:Tabs id="tabs" runat="server" />
<table width="100%" cellpadding="0" cellspacing="0" border="0">
	<tr valign="top">
		<td><uc:Sidebar id="sidebar" runat="server" /></td>
		<td class="Content" width="100%">
			<div class="PageHeader"><asp:Image ID="imgReport" runat="server" ImageUrl="pagecontent/img/reports.gif" /> <asp:Label ID="lblReportHeader" runat="server" /></div>
			<p><asp:DropDownList ID="ddlProjects" runat="server" onchange="LPWASReports.SetProjectName(this.value, function (res) { });" /></p>
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /></p>
			<table id="tblReports" runat="server" cellpadding="3" cellspacing="0" border="0"></table>
			<p><asp:Label ID="Label2Help" runat="server" /> <asp:HyperLink ID="HyperLink2Help" runat="server" Target="_blank" /></p>
		</td>
	</tr>
</table>
</form>
</body>
</html>
