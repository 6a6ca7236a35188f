<%@ Page Language="C#" Inherits="LPWASInterface.LPWASGenerateReport" %>
<%@ Register TagPrefix="uc" TagName="Header" Src="header.ascx" %>
<%@ Register TagPrefix="uc" TagName="Tabs" Src="LPWASTabulators.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<title>LPWAS</title>
	<link rel="stylesheet" type="text/css" href="pagecontent/css/lpwas.css" />
</head>
<body>
<form id="Form1" runat="server">
<uc:Header id="header" runat="server" />
<uc:Tabs id="tabs" runat="server" />
<div class="Content">
	<p><asp:Label ID="lblError" runat="server" CssClass="Error" /></p>
	<p><asp:Image ID="ImageProgressbar" runat="server" ImageUrl="pagecontent/img/reports.gif" /> <asp:Label ID="LabelStatus" runat="server" /></p>
	<p><asp:HyperLink ID="HyperLinkDown" runat="server" Target="_blank" />
		<input type="button" id="BtnDownload" runat="server" disabled="disabled" onclick="window.open(document.getElementById('TextBoxPath').value);" /></p>
	<asp:HiddenField ID="TextBoxPath" runat="server" />
	<asp:HiddenField ID="TextBoxError" runat="server" />
	<asp:HiddenField ID="hfReportId" runat="server" />
</div>
</form>
<script type="text/javascript">
// Has the server make the PDF of the report hfReportId names; the answer is "url#message", the url
// empty when that failed. The PDF is then offered by the link and the download button.
window.onload = function () {
	LPWASGenerateReport.DoReport(document.getElementById('hfReportId').value, function (res) {
		var answer = res.value || '#' + (res.error || ''), i = answer.indexOf('#'), url = answer.substring(0, i);
		document.getElementById('ImageProgressbar').style.display = 'none';
		document.getElementById('TextBoxPath').value = url;
		document.getElementById('TextBoxError').value = answer.substring(i + 1);
		if (url == '') {
			document.getElementById('lblError').textContent = answer.substring(i + 1);
			return;
		}
		var link = document.getElementById('HyperLinkDown');
		link.href = url;
		link.textContent = url.substring(url.lastIndexOf('/') + 1);
		document.getElementById('BtnDownload').disabled = false;
	});
};
</script>
</body>
</html>
