<%@ Control Language="C#" Inherits="LPWASInterface.LPWASHeader" %>
<table class="Header" width="100%" cellpadding="0" cellspacing="0" border="0">
	<tr>
		<td><asp:Label ID="lblMainHead" runat="server" CssClass="MainHead" /><br /><asp:Label ID="lblSubHead" runat="server" CssClass="SubHead" /></td>
		<td align="right"><asp:Image ID="imgMMELogo" runat="server" ImageUrl="pagecontent/img/mme_logo.gif" /><asp:Image ID="imgLPLogo" runat="server" ImageUrl="pagecontent/img/lp_logo.gif" /></td>
	</tr>
</table>
