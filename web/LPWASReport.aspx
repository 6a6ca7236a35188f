<%@ Page Language="C#" Inherits="LPWASInterface.LPWASReport" AutoEventWireup="false" %>
<%@ Register TagPrefix="uc" TagName="Header" Src="header.ascx" %>
<%@ Register TagPrefix="uc" TagName="Tabs" Src="LPWASTabulators.ascx" %>
<%@ Register TagPrefix="uc" TagName="Sidebar" Src="LPWASSidebar.ascx" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head>
	<title>LPWAS</title>
	<link rel="stylesheet" type="text/css" href="pagecontent/css/lpwas.css" />
	<script type="text/javascript" src="pagecontent/js/viewandmodify.js"></script>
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
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /></p>
			<b><asp:Label ID="lblSearchCreteriaHead" runat="server" /></b>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr>
					<td><asp:Label ID="lblProjectname" runat="server" /></td><td><asp:DropDownList ID="ddlProjects" runat="server" /></td>
					<td><asp:Label ID="lblEntrykey" runat="server" /></td><td><asp:TextBox ID="tbEntrykey" runat="server" /></td>
					<td><asp:Label ID="lblCustomername" runat="server" /></td><td><asp:TextBox ID="tbCustomername" runat="server" /></td>
				</tr>
				<tr>
					<td><asp:Label ID="lblStartDate" runat="server" /></td>
					<td><asp:TextBox ID="TextBoxStartDate" runat="server" /><ajaxToolkit:CalendarExtender ID="calStartDate" runat="server" TargetControlID="TextBoxStartDate" /></td>
					<td><asp:Label ID="lblEndDate" runat="server" /></td>
					<td><asp:TextBox ID="TextBoxEndDate" runat="server" /><ajaxToolkit:CalendarExtender ID="calEndDate" runat="server" TargetControlID="TextBoxEndDate" /></td>
				</tr>
				<tr>
					<td><asp:Label ID="lblSearchField" runat="server" /></td><td><asp:DropDownList ID="ddlSearchField" runat="server" /></td>
					<td><asp:Label ID="lblSearchCreteria" runat="server" /></td><td><asp:DropDownList ID="ddlSearchCondition" runat="server" /></td>
					<td><asp:Label ID="lblSearchValue" runat="server" /></td><td><asp:TextBox ID="TextBoxSearchValue" runat="server" /></td>
				</tr>
			</table>
			<p><asp:LinkButton ID="lbSearch" runat="server" OnClick="lbSearch_Click" />
				&nbsp; <asp:HyperLink ID="hlGenExport" runat="server" NavigateUrl="LPWASGenerateReport.aspx" Target="_blank"
					onclick="this.href = 'LPWASGenerateReport.aspx?id=' + document.getElementById('hfReportId').value;" /></p>
			<p><b><asp:Label ID="lblGridHeader" runat="server" /></b></p>
			<asp:GridView ID="GridViewReports" runat="server" OnPageIndexChanging="GridViewReports_PageIndexChanging" OnSorting="GridViewReports_Sorting" />
			<asp:HiddenField ID="hfReportId" runat="server" />
		</td>
	</tr>
</table>
</form>
<div id="InfoBoxPlaceholder"></div>
</body>
</html>
