<%@ Page Language="C#" Inherits="LPWASInterface.LPWASLicenceInformation" %>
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
			<h3><asp:Label ID="lblHeader" runat="server" /></h3>
			<p><asp:Label ID="lblInformation" runat="server" /></p>
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /></p>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr><td class="RequiredLabelBack"><asp:Label ID="lblKey" runat="server" /></td><td><asp:TextBox ID="tbKey" runat="server" Columns="60" /> <asp:RequiredFieldValidator ID="rfvKey" runat="server" ControlToValidate="tbKey" Display="Dynamic" CssClass="Error" /></td></tr>
			</table>
			<p><span class="RequiredLabelBack">&nbsp;&nbsp;&nbsp;</span> <asp:Label ID="lblReqInfo" runat="server" /></p>
			<p><asp:Button ID="btnAnalyseKey" runat="server" OnClick="btnAnalyseKey_Click" /> <asp:Button ID="btnCancel" runat="server" CausesValidation="false" OnClick="btnCancel_Click" /></p>
			<p><asp:Label ID="lblResult" runat="server" /></p>
		</td>
	</tr>
</table>
</form>
</body>
</html>
