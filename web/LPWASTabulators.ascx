<%@ Control Language="C#" Inherits="LPWASInterface.LPWASTabulators" %>
<table id="tblTabs" runat="server" width="100%" cellpadding="0" cellspacing="0" border="0">
	<tr>
		<td><div id="divTabs" runat="server"></div></td>
		<td align="right" nowrap="nowrap"><asp:HyperLink ID="hlHelp" runat="server" />&nbsp;&nbsp;<asp:LinkButton ID="lbLogout" runat="server" CssClass="HeaderLink" CausesValidation="false" OnClick="Logout_Click" />&nbsp;</td>
	</tr>
</table>
<div id="divTabBottom" runat="server"></div>
