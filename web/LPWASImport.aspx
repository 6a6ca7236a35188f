<%@ Page Language="C#" Inherits="LPWASInterface.LPWASImport" %>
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
<form id="FormTools" runat="server" enctype="multipart/form-data">
<uc:Header id="header" runat="server" />
<uc:Tabs id="tabs" runat="server" />
<table width="100%" cellpadding="0" cellspacing="0" border="0">
	<tr valign="top">
		<td><uc:Sidebar id="sidebar" runat="server" /></td>
		<td class="Content" width="100%">
			<div class="PageHeader"><asp:Image ID="imgTool" runat="server" ImageUrl="pagecontent/img/tools.gif" /> <asp:Label ID="lblToolHeader" runat="server" /></div>
			<h3><asp:Label ID="lblHeader" runat="server" /></h3>
			<p><asp:Label ID="lblInformation" runat="server" /></p>
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /></p>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr><td class="RequiredLabelBack"><asp:Label ID="LabelProject" runat="server" /></td><td><asp:DropDownList ID="ddlProjects" runat="server" /> <asp:RequiredFieldValidator ID="RequiredFieldValidatorProject" runat="server" ControlToValidate="ddlProjects" Display="Dynamic" CssClass="Error" /></td></tr>
				<tr><td class="RequiredLabelBack"><asp:Label ID="LabelImporttype" runat="server" /></td><td><asp:DropDownList ID="ddlImporttype" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlImporttype_SelectedIndexChanged" /> <asp:RequiredFieldValidator ID="RequiredFieldValidatorImportType" runat="server" ControlToValidate="ddlImporttype" Display="Dynamic" CssClass="Error" /></td></tr>
				<tr><td class="RequiredLabelBack">CSV</td><td><input type="file" id="uploadCSV" runat="server" accept=".csv,text/csv" /> <asp:Label ID="lblSelect" runat="server" CssClass="Error" /></td></tr>
			</table>
			<p><span class="RequiredLabelBack">&nbsp;&nbsp;&nbsp;</span> <asp:Label ID="lblReqInfo" runat="server" /></p>
			<p><asp:Button ID="ButtonStartImport" runat="server" OnClick="ButtonStartImport_Click" /> <asp:Button ID="btnCancel" runat="server" CausesValidation="false" OnClick="btnCancel_Click" /></p>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr id="TRSumHead" runat="server"><td><b><asp:Label ID="lblSummaryHead" runat="server" /></b></td></tr>
				<tr id="TRSumLine" runat="server"><td><hr /></td></tr>
				<tr id="TRSumDetail" runat="server"><td><asp:Label ID="lblSummary" runat="server" /></td></tr>
				<tr id="TRSumErrors" runat="server"><td><asp:HyperLink ID="hlErrors" runat="server" Visible="false" /></td></tr>
			</table>
		</td>
	</tr>
</table>
</form>
</body>
</html>
