<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="DeactivateModule" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register TagPrefix="uc" TagName="DropDownMultiBox" Src="~/controls/DropDownMultiBox.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript" src="js/manage.js"></script>
<h1><asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_unlock.png" /> <asp:Label ID="lblHeader" runat="server" /></h1>
<p><asp:Label ID="lblInformation" runat="server" /></p>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<asp:Label ID="lblInfo" runat="server" CssClass="info" />
<h2><asp:Label ID="lblSubHeader" runat="server" /></h2>
<table class="details">
  <tr><td><asp:Label ID="lblEntrykey" runat="server" /></td><td><asp:TextBox ID="tbEntrykey" runat="server" />
    <asp:Image ID="imgSearchKey" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" AlternateText="lookup" style="cursor:pointer"
      onclick="mgLookup(DeactivateModule, 'entrykey', 'hfIdWASActivation', 'tbEntrykey', null, true)" />
    <asp:RequiredFieldValidator ID="rfvEntrykey" runat="server" ControlToValidate="tbEntrykey" Display="Dynamic" EnableClientScript="false" /></td></tr>
  <tr><td><asp:Label ID="lblProjectname" runat="server" /></td><td><asp:Label ID="lblProjectTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblModuleID" runat="server" /></td><td><asp:Label ID="lblModuleIDTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblCustomer" runat="server" /></td><td><asp:Label ID="lblCustomerTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblReseller" runat="server" /></td><td><asp:Label ID="lblResellerTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblToken" runat="server" /></td><td><asp:TextBox ID="tbToken" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblInstCode" runat="server" /></td><td>
    <asp:Label ID="lblInstCodeDescription" runat="server" /><br />
    <asp:Label ID="lblReactivationDescription" runat="server" />
    <uc:DropDownMultiBox ID="ddmbInstCodes_DM" runat="server" /></td></tr>
</table>
<div class="buttons">
  <a href="#" onclick="return mgAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
  <a href="#" onclick="return mgAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
</div>
<h2><asp:Label ID="lblKeyHeader" runat="server" /></h2>
<asp:Label ID="lblKeys" runat="server" />
<asp:HiddenField ID="hfInstCodeInfo" runat="server" />
<asp:HiddenField ID="hfInstCodeTypeInfo" runat="server" />
<asp:HiddenField ID="hfInstCodes2Check" runat="server" />
<asp:HiddenField ID="hfIdWASActivation" runat="server" />
<script type="text/javascript">mgFromQuery('hfIdWASActivation', 'idWasActivation');</script>
</asp:Content>
