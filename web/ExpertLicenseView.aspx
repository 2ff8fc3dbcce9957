<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ExpertLicenseView" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register TagPrefix="uc" TagName="DropDownMultiBox" Src="~/controls/DropDownMultiBox.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript" src="js/manage.js"></script>
<h1><asp:Label ID="lblHeader" runat="server" /></h1>
<p><asp:Label ID="lblInformation" runat="server" /></p>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<table class="details">
  <tr><td><asp:Label ID="lblProductname" runat="server" /></td><td><asp:Label ID="lblProductnameTxt" runat="server" /></td>
      <td><asp:Label ID="lblKey" runat="server" /></td><td><asp:Label ID="lblKeyTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblLVSName" runat="server" /></td><td><asp:Label ID="lblLVSNameTxt" runat="server" /></td>
      <td><asp:Label ID="lblLVSType" runat="server" /></td><td><asp:Label ID="lblLVSTypeTxt" runat="server" /></td></tr>
</table>
<h2><asp:Label ID="lblLicHeader" runat="server" /></h2>
<uc:DropDownMultiBox ID="ddmbLicenceView" runat="server" />
<asp:LinkButton ID="lbSaveLicInfo" runat="server" OnClick="lbSaveLicInfo_Click" />
<asp:DataGrid ID="dgLicenseView" runat="server" DataSourceID="dsLicenseView" AutoGenerateColumns="false" CssClass="BasicGrid"
  OnEditCommand="dgLicenseView_EditCommand" OnCancelCommand="dgLicenseView_CancelCommand" OnUpdateCommand="dgLicenseView_UpdateCommand" OnItemDataBound="dgLicenseBasic_ItemDataBound">
<Columns>
  <asp:EditCommandColumn EditText="edit" UpdateText="save" CancelText="cancel" />
  <asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
  <asp:BoundColumn DataField="Caption" ReadOnly="true" />
  <asp:BoundColumn DataField="LVValue" ReadOnly="true" />
  <asp:BoundColumn DataField="LVChangeValue" />
  <asp:BoundColumn DataField="isReadOnly" ReadOnly="true" />
</Columns>
</asp:DataGrid>
<h3><asp:Label ID="lblLicKeys" runat="server" /></h3>
<asp:DataGrid ID="dgLicenseKeys" runat="server" DataSourceID="dsLicenseKeys" AutoGenerateColumns="false" CssClass="BasicGrid"
  OnEditCommand="dgLicenseKeys_EditCommand" OnCancelCommand="dgLicenseKeys_CancelCommand" OnUpdateCommand="dgLicenseKeys_UpdateCommand" OnItemDataBound="dgLicenseKeys_ItemDataBound">
<Columns>
  <asp:EditCommandColumn EditText="edit" UpdateText="save" CancelText="cancel" />
  <asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
  <asp:BoundColumn DataField="Caption" ReadOnly="true" />
  <asp:BoundColumn DataField="LVValue" ReadOnly="true" />
  <asp:TemplateColumn><ItemTemplate><asp:CheckBox ID="chkVisibility" runat="server" Enabled="false" Checked='<%# Convert.ToString(Eval("isVisible")) == "True" || Convert.ToString(Eval("isVisible")) == "1" %>' /></ItemTemplate></asp:TemplateColumn>
  <asp:BoundColumn DataField="isReadOnly" ReadOnly="true" />
</Columns>
</asp:DataGrid>
<h2 id="config"><asp:Label ID="lblConfigHeader" runat="server" /></h2>
<asp:DataGrid ID="dgConfiguration" runat="server" DataSourceID="dsConfiguration" AutoGenerateColumns="false" CssClass="BasicGrid"
  OnEditCommand="dgConfiguration_EditCommand" OnCancelCommand="dgConfiguration_CancelCommand" OnUpdateCommand="dgConfiguration_UpdateCommand" OnItemDataBound="dgConfiguration_ItemDataBound">
<Columns>
  <asp:EditCommandColumn EditText="edit" UpdateText="save" CancelText="cancel" />
  <asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
  <asp:BoundColumn DataField="Caption" ReadOnly="true" />
  <asp:BoundColumn DataField="LVValue" ReadOnly="true" />
  <asp:BoundColumn DataField="LVChangeValue" />
  <asp:TemplateColumn><ItemTemplate><asp:CheckBox ID="chkVisibility" runat="server" Enabled="false" Checked='<%# Convert.ToString(Eval("isVisible")) == "True" || Convert.ToString(Eval("isVisible")) == "1" %>' /></ItemTemplate></asp:TemplateColumn>
  <asp:BoundColumn DataField="isReadOnly" ReadOnly="true" />
</Columns>
</asp:DataGrid>
<p><asp:Label ID="lblNewConfigurationItem" runat="server" /> <asp:TextBox ID="tbNewConfigurationItem" runat="server" />
<asp:Button ID="btnNewConfigurationItem" runat="server" OnClick="btnNewConfigurationItem_Click" /></p>
<h2 id="module"><asp:Label ID="lblModuleHeader" runat="server" /></h2>
<asp:DataGrid ID="dgModules" runat="server" DataSourceID="dsModules" AutoGenerateColumns="false" CssClass="BasicGrid"
  OnEditCommand="dgModules_EditCommand" OnCancelCommand="dgModules_CancelCommand" OnUpdateCommand="dgModules_UpdateCommand">
<Columns>
  <asp:EditCommandColumn EditText="edit" UpdateText="save" CancelText="cancel" />
  <asp:BoundColumn DataField="idLicValueGroup" ReadOnly="true" />
  <asp:BoundColumn DataField="ModuleID" ReadOnly="true" />
</Columns>
</asp:DataGrid>
<div id="divModDetails" runat="server"><h3><asp:Label ID="lblModuleDetailHeader" runat="server" /></h3>
<asp:DataGrid ID="dgModuleDetail" runat="server" DataSourceID="dsModuleDetail" AutoGenerateColumns="false" CssClass="BasicGrid"
  OnEditCommand="dgModuleDetail_EditCommand" OnCancelCommand="dgModuleDetail_CancelCommand" OnUpdateCommand="dgModuleDetail_UpdateCommand" OnItemDataBound="dgModuleDetail_ItemDataBound">
<Columns>
  <asp:EditCommandColumn EditText="edit" UpdateText="save" CancelText="cancel" />
  <asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
  <asp:BoundColumn DataField="Caption" ReadOnly="true" />
  <asp:BoundColumn DataField="LVValue" ReadOnly="true" />
  <asp:BoundColumn DataField="LVChangeValue" />
  <asp:BoundColumn DataField="isReadOnly" ReadOnly="true" />
</Columns>
</asp:DataGrid>
</div>
<div id="divModDetailKeys" runat="server"><h3><asp:Label ID="lblModuleDetailKeysHeader" runat="server" /></h3>
<asp:DataGrid ID="dgModuleDetailKeys" runat="server" DataSourceID="dsModuleDetailKeys" AutoGenerateColumns="false" CssClass="BasicGrid"
  OnEditCommand="dgModuleDetailKeys_EditCommand" OnCancelCommand="dgModuleDetailKeys_CancelCommand" OnUpdateCommand="dgModuleDetailKeys_UpdateCommand" OnItemDataBound="dgModuleDetailKeys_ItemDataBound">
<Columns>
  <asp:EditCommandColumn EditText="edit" UpdateText="save" CancelText="cancel" />
  <asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
  <asp:BoundColumn DataField="Caption" ReadOnly="true" />
  <asp:BoundColumn DataField="LVValue" ReadOnly="true" />
  <asp:TemplateColumn><ItemTemplate><asp:CheckBox ID="chkVisibility" runat="server" Enabled="false" Checked='<%# Convert.ToString(Eval("isVisible")) == "True" || Convert.ToString(Eval("isVisible")) == "1" %>' /></ItemTemplate></asp:TemplateColumn>
  <asp:BoundColumn DataField="isReadOnly" ReadOnly="true" />
</Columns>
</asp:DataGrid>
</div>
<div id="divModDetailUsers" runat="server"><h3><asp:Label ID="lblModuleDetailUsersHeader" runat="server" /></h3>
<asp:DataGrid ID="dgModuleDetailUsers" runat="server" DataSourceID="dsModuleDetailUsers" AutoGenerateColumns="false" CssClass="BasicGrid"
  OnEditCommand="dgModuleDetailUsers_EditCommand" OnCancelCommand="dgModuleDetailUsers_CancelCommand" OnUpdateCommand="dgModuleDetailUsers_UpdateCommand" OnItemDataBound="dgModuleDetailUsers_ItemDataBound">
<Columns>
  <asp:EditCommandColumn EditText="edit" UpdateText="save" CancelText="cancel" />
  <asp:BoundColumn DataField="idLicValue" ReadOnly="true" />
  <asp:BoundColumn DataField="Caption" ReadOnly="true" />
  <asp:BoundColumn DataField="LVValue" ReadOnly="true" />
  <asp:TemplateColumn><ItemTemplate><asp:CheckBox ID="chkVisibility" runat="server" Enabled="false" Checked='<%# Convert.ToString(Eval("isVisible")) == "True" || Convert.ToString(Eval("isVisible")) == "1" %>' /></ItemTemplate></asp:TemplateColumn>
  <asp:BoundColumn DataField="isReadOnly" ReadOnly="true" />
</Columns>
</asp:DataGrid>
</div>
<asp:SqlDataSource ID="dsLicenseView" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:AS3 %>" ProviderName="System.Data.SqlClient" />
<asp:SqlDataSource ID="dsLicenseKeys" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:AS3 %>" ProviderName="System.Data.SqlClient" />
<asp:SqlDataSource ID="dsConfiguration" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:AS3 %>" ProviderName="System.Data.SqlClient" />
<asp:SqlDataSource ID="dsModules" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:AS3 %>" ProviderName="System.Data.SqlClient" />
<asp:SqlDataSource ID="dsModuleDetail" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:AS3 %>" ProviderName="System.Data.SqlClient" />
<asp:SqlDataSource ID="dsModuleDetailKeys" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:AS3 %>" ProviderName="System.Data.SqlClient" />
<asp:SqlDataSource ID="dsModuleDetailUsers" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:AS3 %>" ProviderName="System.Data.SqlClient" />
<asp:HiddenField ID="hfIdLicValueSet" runat="server" />
<asp:HiddenField ID="hfIdHistory" runat="server" />
<asp:HiddenField ID="hfScroll" runat="server" />
<script type="text/javascript">mgScrollTo(mgVal('hfScroll'));</script>
</asp:Content>
