<%@ Page Language="C#" Inherits="LPWASInterface.WebFormLogin" %>
<!DOCTYPE html>
<html>
<head>
	<title>LPWAS</title>
	<link rel="stylesheet" type="text/css" href="pagecontent/css/lpwas.css" />
</head>
<body>
<form id="Form1" runat="server">
<table class="Login" cellpadding="4" cellspacing="0" border="0">
	<tr><td id="TRHeader" runat="server" colspan="2"><asp:Label ID="lblHeader" runat="server" CssClass="MainHead" /><br /><asp:Label ID="lblVersion" runat="server" /></td></tr>
	<tr><td colspan="2"><asp:Label ID="lblError" runat="server" /></td></tr>
	<tr id="trUsername" runat="server">
		<td><asp:Label ID="lblUsername" runat="server" /></td>
		<td><asp:TextBox ID="tbUsername" runat="server" /> <asp:RequiredFieldValidator ID="rfvUsername" runat="server" ControlToValidate="tbUsername" ValidationGroup="Login" Display="Dynamic" CssClass="Error" /></td>
	</tr>
	<tr id="trPass" runat="server">
		<td><asp:Label ID="lblPassword" runat="server" /></td>
		<td><asp:TextBox ID="tbPassword" runat="server" TextMode="Password" /></td>
	</tr>
	<tr id="trEmail" runat="server" style="display:none">
		<td><asp:Label ID="lblEmail" runat="server" /></td>
		<td><asp:TextBox ID="tbEmail" runat="server" /> <asp:RegularExpressionValidator ID="revEmail" runat="server" ControlToValidate="tbEmail" ValidationGroup="Mail" Display="Dynamic" CssClass="Error" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" /></td>
	</tr>
	<tr id="trButtons" runat="server">
		<td></td>
		<td><asp:Button ID="Login" runat="server" ValidationGroup="Login" OnClick="Login_Click" /><asp:LinkButton ID="lbRequestPassword" runat="server" ValidationGroup="Mail" style="display:none" OnClick="lbRequestPassword_Click" /><asp:TextBox ID="tbInfo" runat="server" style="display:none" /></td>
	</tr>
	<tr id="trButtons2" runat="server">
		<td></td>
		<td><img id="imgForgetPassword" runat="server" src="pagecontent/img/forgetpassword.gif" alt="" onclick="LoginMode(true)" /> <asp:Label ID="lblForgetPassword" runat="server" CssClass="HeaderLink" onclick="LoginMode(true)" /><img id="imgCancel" runat="server" src="pagecontent/img/cancel.gif" alt="" style="display:none" onclick="LoginMode(false)" /> <asp:Label ID="lblCancel" runat="server" CssClass="HeaderLink" style="display:none" onclick="LoginMode(false)" /></td>
	</tr>
	<tr id="trInfo" runat="server" style="display:none">
		<td></td>
		<td><asp:Label ID="lblInformation" runat="server" /></td>
	</tr>
</table>
</form>
<script type="text/javascript">
// Switches between logging in and requesting a new password by e-mail.
function LoginMode(mail) {
	var ids = ['trEmail', 'lbRequestPassword', 'imgCancel', 'lblCancel', 'trInfo', 'trUsername', 'trPass', 'Login', 'imgForgetPassword', 'lblForgetPassword'];
	for (var i = 0; i < ids.length; i++)
		document.getElementById(ids[i]).style.display = (i < 5) == mail ? '' : 'none';
}
// After a logout the page comes locked (tbInfo "logged out"); a fresh login page replaces it.
if (document.getElementById('tbInfo').value == 'logged out') location.replace('Login.aspx');
</script>
</body>
</html>
