<%@ Page Language="C#" Inherits="LPWASInterface.LPWASManuallyRequests" AutoEventWireup="true" %>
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
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /><asp:Label ID="lblInfo" runat="server" CssClass="Info" /></p>
			<table cellpadding="3" cellspacing="0" border="0">
				<tr><td id="TRProjectname" runat="server" class="LabelBack"><asp:Label ID="lblProjectname" runat="server" /></td><td><asp:DropDownList ID="ddlProjects" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProjects_SelectedIndexChanged" /></td></tr>
				<tr id="TRModuleID" runat="server"><td id="TDModuleID" runat="server" class="LabelBack"><asp:Label ID="lblModuleID" runat="server" Text="Module ID:" /></td><td><asp:DropDownList ID="ddlModules" runat="server" /></td></tr>
				<tr><td id="TREntryKey" runat="server" class="LabelBack"><asp:Label ID="lblEntrykey" runat="server" /></td><td><asp:TextBox ID="tbEntrykey" runat="server" MaxLength="255" /> <asp:RequiredFieldValidator ID="rfvEntrykey" runat="server" ControlToValidate="tbEntrykey" Display="Dynamic" CssClass="Error" /></td></tr>
				<tr><td id="TRCustomername" runat="server" class="LabelBack"><asp:Label ID="lblCustomername" runat="server" /></td><td><asp:TextBox ID="tbCustomername" runat="server" /> <asp:RequiredFieldValidator ID="rfvCustomername" runat="server" ControlToValidate="tbCustomername" Display="Dynamic" CssClass="Error" /></td></tr>
				<tr><td id="TRInstCode" runat="server" class="LabelBack"><asp:Label ID="lblInstCode" runat="server" Text="Installation code:" /></td><td><asp:DropDownList ID="ddlInstCodeType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlInstCodeType_SelectedIndexChanged" /> <asp:TextBox ID="tbInstCode" runat="server" MaxLength="8" Width="90px" onkeyup="UpperCase(this)" /></td></tr>
				<tr id="trCheckInstCodeTypes" runat="server"><td colspan="2"><div id="divCheckInstcodes" runat="server"></div></td></tr>
				<tr id="trOEM" runat="server"><td id="TROEMName" runat="server" class="LabelBack"><asp:Label ID="lblOEMname" runat="server" /></td><td><asp:TextBox ID="tbOEMname" runat="server" /></td></tr>
				<tr><td id="TREmail" runat="server" class="LabelBack"><asp:Label ID="lblEMail" runat="server" /></td><td><asp:TextBox ID="tbEmail" runat="server" /></td></tr>
			</table>
			<asp:HiddenField ID="hfInstCodeInfo" runat="server" /><asp:HiddenField ID="hfInstCodeTypeInfo" runat="server" /><asp:HiddenField ID="hfInstCodes2Check" runat="server" />
			<p><span class="RequiredLabelBack">&nbsp;&nbsp;&nbsp;</span> <asp:Label ID="lblReqInfo" runat="server" /></p>
			<p><asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" OnClientClick="LPWASCollectInstCodes()" /> &nbsp; <asp:LinkButton ID="lbCancel" runat="server" CausesValidation="false" OnClick="lbCancel_Click" /></p>
			<p class="Keys"><asp:Label ID="lblKeys" runat="server" /></p>
		</td>
	</tr>
</table>
</form>
<script type="text/javascript">
function UpperCase(box) {
	box.value = box.value.toUpperCase();
}
// The codes of the extra installation-code boxes, '#'-joined in the order of their types in
// hfInstCodeTypeInfo; an empty box keeps its place.
function LPWASCollectInstCodes() {
	var values = [], boxes = document.getElementById('divCheckInstcodes').getElementsByTagName('input');
	for (var i = 0; i < boxes.length; i++)
		if (boxes[i].id.indexOf('tbCheckInstCodeType') == 0) values.push(boxes[i].value);
	document.getElementById('hfInstCodeInfo').value = values.join('#');
}
</script>
</body>
</html>
