<%@ Page Language="C#" MasterPageFile="~/AS3.master" Inherits="Reports" %>
<asp:Content ContentPlaceHolderID="cphMainPage" runat="server">
	<div class="PageHeader"><asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/reports.gif" /> <asp:Label ID="lblHeader" runat="server" /></div>
	<p><asp:DropDownList ID="ddlProjects" runat="server" onchange="Reports.SetProjectName(this.value, function (res) { });" /></p>
	<p><asp:Label ID="lblError" runat="server" CssClass="Error" /></p>
	<table id="tblReports" runat="server" cellpadding="3" cellspacing="0" border="0"></table>
	<p><asp:Label ID="Label2Help" runat="server" /> <asp:HyperLink ID="HyperLink2Help" runat="server" Target="_blank" /></p>
</asp:Content>
