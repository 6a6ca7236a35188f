<%@ Page Language="C#" Inherits="LPWASInterface.LPWASManuallyActivation" AutoEventWireup="true" %>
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
				<tr><td id="TRProjectname" runat="server" class="LabelBack"><asp:Label ID="lblProjectname" runat="server" /></td><td><asp:DropDownList ID="ddlProjects" runat="server" onchange="LPWASProjectChange(this.value)" /></td></tr>
				<tr><td id="TRActivation" runat="server" class="LabelBack"><asp:Label ID="lblActivation" runat="server" Text="Activation type:" /></td><td><asp:DropDownList ID="ddlActivation" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlActivation_SelectedIndexChanged" /></td></tr>
				<tr id="TRMod" runat="server"><td id="TRModuleID" runat="server" class="LabelBack"><asp:Label ID="lblModuleID" runat="server" Text="Module ID:" /></td><td><asp:DropDownList ID="ddlModules" runat="server" onchange="LPWASManuallyActivation.ModuleChange(this.value, function (res) { })" /></td></tr>
				<tr><td id="TREntryKey" runat="server" class="LabelBack"><asp:Label ID="lblEntrykey" runat="server" /></td><td><asp:TextBox ID="tbEntrykey" runat="server" MaxLength="255" /> <asp:RequiredFieldValidator ID="rfvEntryKey" runat="server" ControlToValidate="tbEntrykey" Display="Dynamic" CssClass="Error" /></td></tr>
				<tr><td id="TRIsLocked" runat="server" class="LabelBack"><asp:Label ID="lblIsLocked" runat="server" Text="Locked:" /></td><td><asp:CheckBox ID="chkIsLocked" runat="server" /></td></tr>
				<tr><td id="TRMaxTries" runat="server" class="LabelBack"><asp:Label ID="lblMaxTries" runat="server" Text="Max tries:" /></td><td><asp:TextBox ID="tbMaxTries" runat="server" /> <asp:RegularExpressionValidator ID="revMaxTries" runat="server" ControlToValidate="tbMaxTries" ValidationExpression="^-?\d+$" Display="Dynamic" CssClass="Error" /></td></tr>
				<tr><td id="TRCheckLicenceDays" runat="server" class="LabelBack"><asp:Label ID="lblCheckLicenceDays" runat="server" Text="Check licence days:" /></td><td><asp:TextBox ID="tbCheckLicenceDays" runat="server" /> <asp:RegularExpressionValidator ID="revCheckLicenceDays" runat="server" ControlToValidate="tbCheckLicenceDays" ValidationExpression="^-?\d+$" Display="Dynamic" CssClass="Error" /></td></tr>
				<tr><td id="TRExternalGroup" runat="server" class="LabelBack"><asp:Label ID="lblExternalGroup" runat="server" Text="External group:" /></td><td><asp:TextBox ID="tbExternalGroup" runat="server" MaxLength="50" /></td></tr>
				<tr><td id="TRExternalID" runat="server" class="LabelBack"><asp:Label ID="lblExternalID" runat="server" Text="External ID:" /></td><td><asp:TextBox ID="tbExternalID" runat="server" MaxLength="50" /></td></tr>
				<tr><td id="TRNotice" runat="server" class="LabelBack"><asp:Label ID="lblNotice" runat="server" /></td><td><asp:TextBox ID="tbNotice" runat="server" TextMode="MultiLine" Rows="3" Columns="40" /></td></tr>
			</table>
			<p><span class="RequiredLabelBack">&nbsp;&nbsp;&nbsp;</span> <asp:Label ID="lblReqInfo" runat="server" /></p>
			<p><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" /> &nbsp; <asp:LinkButton ID="lbSaveAndShow" runat="server" OnClick="lbSaveAndShow_Click" /> &nbsp; <asp:LinkButton ID="lbCancel" runat="server" CausesValidation="false" OnClick="lbCancel_Click" /></p>
		</td>
	</tr>
</table>
</form>
<script type="text/javascript">
// A new project refills the module list from the session's copy (DetermineModules); the row is
// hidden when there is only one module.
function LPWASProjectChange(project) {
	LPWASManuallyActivation.DetermineModules(project, document.getElementById('ddlActivation').value, function (res) {
		var list = document.getElementById('ddlModules');
		if (!list || res.value == null) return;
		document.getElementById('TRMod').style.display = LPWASFillList(list, res.value) == 1 ? 'none' : '';
	});
}
</script>
</body>
</html>
