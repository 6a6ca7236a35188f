<%@ Page Language="C#" Inherits="LPWASInterface.LPWASTools" AutoEventWireup="false" %>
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
			<p><asp:Label ID="lblError" runat="server" CssClass="Error" /></p>
			<table id="tblTools" runat="server" cellpadding="3" cellspacing="0" border="0"></table>
			<asp:TextBox ID="TextBoxAction" runat="server" style="display:none" />
		</td>
	</tr>
</table>
</form>
<div id="InfoBox" style="display:none"></div>
<script type="text/javascript">
// Info icons: each row of tblTools whose link is a known tool gets one in its first cell; hovering
// or clicking it has LPWASTools.XML4Link write the tool's info box file and shows its InfoBox part.
var LPWASInfoLinks = {'LPWASUserSettings.aspx': 'UserSettings', 'LPWASManuallyRequests.aspx': 'ManuallyRequests',
	'LPWASManuallyActivation.aspx': 'ManuallyActivation', 'LPWASImport.aspx': 'Import', 'LPWASManageUsers.aspx': 'ManageUsers',
	'LPWASRestartService.aspx': 'RestartService', 'action=logfile': 'Logfile'};
function LPWASShowInfo(icon, link) {
	LPWASTools.XML4Link(link, function (res) {
		if (!res.value) return;
		var x = new XMLHttpRequest();
		x.open('GET', res.value + '?' + new Date().getTime());
		x.onload = function () {
			var m = /<InfoBox>([\s\S]*)<\/InfoBox>/.exec(x.responseText), box = document.getElementById('InfoBox'), r = icon.getBoundingClientRect();
			if (!m) return;
			box.innerHTML = m[1];
			box.style.left = (r.right + window.pageXOffset + 4) + 'px';
			box.style.top = (r.top + window.pageYOffset) + 'px';
			box.style.display = '';
			document.getElementById('closex').onclick = function () { box.style.display = 'none'; };
		};
		x.send();
	});
}
(function () {
	var rows = document.getElementById('tblTools').rows;
	for (var i = 0; i < rows.length; i++) {
		var a = rows[i].getElementsByTagName('a')[0];
		for (var k in LPWASInfoLinks) {
			if (!a || a.href.indexOf(k) < 0) continue;
			var icon = document.createElement('span');
			icon.className = 'InfoIcon';
			icon.innerHTML = 'i';
			icon.onmouseover = icon.onclick = (function (icon, link) { return function () { LPWASShowInfo(icon, link); }; })(icon, LPWASInfoLinks[k]);
			rows[i].cells[0].appendChild(icon);
		}
	}
	// the copy of the log file (action=logfile) is deleted when the user comes back to this page
	var links = document.getElementsByTagName('a');
	for (var j = 0; j < links.length; j++)
		if (links[j].href.indexOf('action=logfile') >= 0) links[j].onclick = function () { sessionStorage.lpwasLogfile = '1'; };
	window.onpageshow = function () {
		if (!sessionStorage.lpwasLogfile) return;
		sessionStorage.removeItem('lpwasLogfile');
		document.getElementById('TextBoxAction').value = 'cleanup';
		document.getElementById('FormTools').submit();
	};
})();
</script>
</body>
</html>
