<%@ Page Language="C#" Inherits="LPWASInterface.LPWASCreateSerialnumber" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc" TagName="Header" Src="header.ascx" %>
<%@ Register TagPrefix="uc" TagName="Tabs" Src="LPWASTabulators.ascx" %>
<%@ Register TagPrefix="uc" TagName="Sidebar" Src="LPWASSidebar.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<title>LPWAS</title>
	<link rel="stylesheet" type="text/css" href="pagecontent/css/lpwas.css" />
	<script type="text/javascript" src="pagecontent/js/lpwasmodules.js"></script>
</head>
<body>
<form id="frmCreateSerialnumber" runat="server">
<uc:Header id="header" runat="server" />
<uc:Tabs id="tabs" runat="server" />
<table width="100%" cellpadding="0" cellspacing="0" border="0">
	<tr valign="top">
		<td><uc:Sidebar id="sidebar" runat="server" /></td>
		<td class="Content" width="100%">
			<div class="PageHeader"><asp:Image ID="imgTool" runat="server" ImageUrl="pagecontent/img/tools.gif" /> <asp:Label ID="lblToolHeader" runat="server" /></div>
			<p><asp:Label ID="lblInformation" runat="server" /></p>
			<h3><asp:Label ID="lblHeader" runat="server" /></h3>
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /><asp:Label ID="lblInfo" runat="server" CssClass="Info" /></p>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr><td class="RequiredLabelBack"><asp:Label ID="lblProjectname" runat="server" /></td><td><asp:DropDownList ID="ddlProjects" runat="server" onchange="LPWASProjectChange(this.value)" /></td></tr>
				<tr id="trModule" runat="server"><td class="RequiredLabelBack"><asp:Label ID="lblModuleID" runat="server" /></td><td><asp:DropDownList ID="ddlModules" runat="server" onchange="LPWASModuleChange(this.value)" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblNumberOfSNs" runat="server" /></td><td><asp:DropDownList ID="ddlNumberOfSNs" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblAdditionalDays" runat="server" /></td><td><asp:TextBox ID="tbAdditionalDays" runat="server" /></td></tr>
				<tr id="trAmount" runat="server"><td class="LabelBack"><asp:Label ID="lblAmount" runat="server" /></td><td><asp:TextBox ID="tbAmount" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblStoreInDB" runat="server" /></td><td><asp:CheckBox ID="chkStoreInDB" runat="server" /></td></tr>
				<tr><td colspan="2"><b><asp:Label ID="lblActivationHeader" runat="server" /></b></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblIsLocked" runat="server" /></td><td><asp:CheckBox ID="chkIsLocked" runat="server" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblMaxTries" runat="server" /></td><td><asp:TextBox ID="tbMaxTries" runat="server" /> <asp:RegularExpressionValidator ID="revMaxTries" runat="server" ControlToValidate="tbMaxTries" ValidationExpression="^-?\d+$" Display="Dynamic" CssClass="Error" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblExternalGroup" runat="server" /></td><td><asp:TextBox ID="tbExternalGroup" runat="server" MaxLength="50" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblExternalID" runat="server" /></td><td><asp:TextBox ID="tbExternalID" runat="server" MaxLength="50" /></td></tr>
				<tr><td class="LabelBack"><asp:Label ID="lblNotice" runat="server" /></td><td><asp:TextBox ID="tbNotice" runat="server" TextMode="MultiLine" Rows="3" Columns="40" /></td></tr>
			</table>
			<p><asp:Label ID="lblReqInfo" runat="server" /></p>
			<p><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> &nbsp; <asp:LinkButton ID="lbCancel" runat="server" CausesValidation="false" OnClick="lbCancel_Click" /></p>
			<p class="Keys"><asp:Label ID="lblKeys" runat="server" /></p>
		</td>
	</tr>
</table>
</form>
<script type="text/javascript">
// The project's modules and the amount field follow the lists without a postback:
// DetermineModules answers "<modules>#<amount>" and ModuleChange "<amount>", where <amount> is
// "#<label>:" with an amount field and "none#" without one.
function LPWASShowAmount(parts) {
	document.getElementById('trAmount').style.display = parts[0] == 'none' ? 'none' : '';
	document.getElementById('lblAmount').innerHTML = parts[0] == 'none' ? '' : parts[1];
}
function LPWASProjectChange(project) {
	LPWASCreateSerialnumber.DetermineModules(project, function (res) {
		if (!res.value) return;
		var parts = res.value.split('#');
		var n = LPWASFillList(document.getElementById('ddlModules'), parts[0]);
		document.getElementById('trModule').style.display = n == 1 ? 'none' : '';
		LPWASShowAmount(parts.slice(1));
	});
}
function LPWASModuleChange(module) {
	LPWASCreateSerialnumber.ModuleChange(document.getElementById('ddlProjects').value, module, function (res) {
		if (res.value) LPWASShowAmount(res.value.split('#'));
	});
}
</script>
</body>
</html>
