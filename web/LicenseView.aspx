<%@ Page Language="C#" MasterPageFile="~/AS3.master" Inherits="LicenseView" %>
<asp:Content ContentPlaceHolderID="cphMainPage" runat="server">
<%-- The select parameters the code sets; declared here so that Mono's SqlDataSource has their
     collection when it loads its view state on a postback. --%>
	<div class="PageHeader"><asp:Label ID="lblHeader" runat="server" /></div>
	<p><asp:Label ID="lblInformation" runat="server" /></p>
	<table cellpadding="3" cellspacing="0" border="0">
		<tr><td class="LabelBack"><asp:Label ID="lblProductname" runat="server" /></td><td><asp:Label ID="lblProductnameTxt" runat="server" /></td></tr>
		<tr><td class="LabelBack"><asp:Label ID="lblKey" runat="server" /></td><td><asp:Label ID="lblKeyTxt" runat="server" /></td></tr>
		<tr><td class="LabelBack"><asp:Label ID="lblLVSName" runat="server" /></td><td><asp:Label ID="lblLVSNameTxt" runat="server" /></td></tr>
	</table>
	<asp:HiddenField ID="hfId" runat="server" />
	<h3><asp:Label ID="lblLicHeader" runat="server" /></h3>
	<asp:SqlDataSource ID="dsLicenseView" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ AppSettings:db %>">
		<SelectParameters><asp:Parameter Name="Id" /></SelectParameters>
	</asp:SqlDataSource>
	<asp:DataGrid ID="dgLicenseView" runat="server" DataSourceID="dsLicenseView" AutoGenerateColumns="false" CellPadding="3"
		OnEditCommand="dgLicenseView_EditCommand" OnCancelCommand="dgLicenseView_CancelCommand" OnUpdateCommand="dgLicenseView_UpdateCommand">
		<Columns>
			<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
			<asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
			<asp:BoundColumn DataField="Caption" HeaderText="Name" ReadOnly="true" />
			<asp:BoundColumn DataField="LVValue" HeaderText="Value" ReadOnly="true" />
			<asp:BoundColumn DataField="LVChangeValue" HeaderText="New value" />
		</Columns>
	</asp:DataGrid>
	<h3><asp:Label ID="lblLicKeys" runat="server" /></h3>
	<asp:SqlDataSource ID="dsLicenseKeys" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ AppSettings:db %>">
		<SelectParameters><asp:Parameter Name="Id" /></SelectParameters>
	</asp:SqlDataSource>
	<asp:DataGrid ID="dgLicenseKeys" runat="server" DataSourceID="dsLicenseKeys" AutoGenerateColumns="false" CellPadding="3"
		OnEditCommand="dgLicenseKeys_EditCommand" OnCancelCommand="dgLicenseKeys_CancelCommand" OnUpdateCommand="dgLicenseKeys_UpdateCommand">
		<Columns>
			<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
			<asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
			<asp:BoundColumn DataField="Caption" HeaderText="Name" ReadOnly="true" />
			<asp:BoundColumn DataField="LVValue" HeaderText="Value" ReadOnly="true" />
			<asp:BoundColumn DataField="LVChangeValue" HeaderText="New value" />
		</Columns>
	</asp:DataGrid>
	<h3><asp:Label ID="lblConfigHeader" runat="server" /></h3>
	<asp:SqlDataSource ID="dsConfiguration" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ AppSettings:db %>">
		<SelectParameters><asp:Parameter Name="Id" /></SelectParameters>
	</asp:SqlDataSource>
	<asp:DataGrid ID="dgConfiguration" runat="server" DataSourceID="dsConfiguration" AutoGenerateColumns="false" CellPadding="3"
		OnEditCommand="dgConfiguration_EditCommand" OnCancelCommand="dgConfiguration_CancelCommand" OnUpdateCommand="dgConfiguration_UpdateCommand">
		<Columns>
			<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
			<asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
			<asp:BoundColumn DataField="Caption" HeaderText="Name" ReadOnly="true" />
			<asp:BoundColumn DataField="LVValue" HeaderText="Value" ReadOnly="true" />
			<asp:BoundColumn DataField="LVChangeValue" HeaderText="New value" />
		</Columns>
	</asp:DataGrid>
	<h3><asp:Label ID="lblModuleHeader" runat="server" /></h3>
	<asp:SqlDataSource ID="dsModules" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ AppSettings:db %>">
		<SelectParameters><asp:Parameter Name="Id" /></SelectParameters>
	</asp:SqlDataSource>
	<asp:DataGrid ID="dgModules" runat="server" DataSourceID="dsModules" AutoGenerateColumns="false" CellPadding="3"
		OnEditCommand="dgModules_EditCommand" OnCancelCommand="dgModules_CancelCommand" OnUpdateCommand="dgModules_UpdateCommand">
		<Columns>
			<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
			<asp:BoundColumn DataField="idLicValueGroup" ReadOnly="true" />
			<asp:BoundColumn DataField="LVGName" HeaderText="Module" ReadOnly="true" />
		</Columns>
	</asp:DataGrid>
	<h3><asp:Label ID="lblModuleDetailHeader" runat="server" /></h3>
	<asp:SqlDataSource ID="dsModuleDetail" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ AppSettings:db %>">
		<SelectParameters><asp:Parameter Name="Id" /></SelectParameters>
	</asp:SqlDataSource>
	<asp:DataGrid ID="dgModuleDetail" runat="server" DataSourceID="dsModuleDetail" AutoGenerateColumns="false" CellPadding="3"
		OnEditCommand="dgModuleDetail_EditCommand" OnCancelCommand="dgModuleDetail_CancelCommand" OnUpdateCommand="dgModuleDetail_UpdateCommand">
		<Columns>
			<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
			<asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
			<asp:BoundColumn DataField="Caption" HeaderText="Name" ReadOnly="true" />
			<asp:BoundColumn DataField="LVValue" HeaderText="Value" ReadOnly="true" />
			<asp:BoundColumn DataField="LVChangeValue" HeaderText="New value" />
		</Columns>
	</asp:DataGrid>
	<h4><asp:Label ID="lblModuleDetailKeysHeader" runat="server" /></h4>
	<asp:SqlDataSource ID="dsModuleDetailKeys" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ AppSettings:db %>">
		<SelectParameters><asp:Parameter Name="Id" /></SelectParameters>
	</asp:SqlDataSource>
	<asp:DataGrid ID="dgModuleDetailKeys" runat="server" DataSourceID="dsModuleDetailKeys" AutoGenerateColumns="false" CellPadding="3"
		OnEditCommand="dgModuleDetailKeys_EditCommand" OnCancelCommand="dgModuleDetailKeys_CancelCommand" OnUpdateCommand="dgModuleDetailKeys_UpdateCommand">
		<Columns>
			<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
			<asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
			<asp:BoundColumn DataField="Caption" HeaderText="Name" ReadOnly="true" />
			<asp:BoundColumn DataField="LVValue" HeaderText="Value" ReadOnly="true" />
			<asp:BoundColumn DataField="LVChangeValue" HeaderText="New value" />
		</Columns>
	</asp:DataGrid>
	<h4><asp:Label ID="lblModuleDetailUserssHeader" runat="server" /></h4>
	<asp:SqlDataSource ID="dsModuleDetailUsers" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ AppSettings:db %>">
		<SelectParameters><asp:Parameter Name="Id" /></SelectParameters>
	</asp:SqlDataSource>
	<asp:DataGrid ID="dgModuleDetailUsers" runat="server" DataSourceID="dsModuleDetailUsers" AutoGenerateColumns="false" CellPadding="3"
		OnEditCommand="dgModuleDetailUsers_EditCommand" OnCancelCommand="dgModuleDetailUsers_CancelCommand" OnUpdateCommand="dgModuleDetailUsers_UpdateCommand">
		<Columns>
			<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
			<asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
			<asp:BoundColumn DataField="Caption" HeaderText="Name" ReadOnly="true" />
			<asp:BoundColumn DataField="LVValue" HeaderText="Value" ReadOnly="true" />
			<asp:BoundColumn DataField="LVChangeValue" HeaderText="New value" />
		</Columns>
	</asp:DataGrid>
</asp:Content>
