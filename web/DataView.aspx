<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="DataView" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript" src="js/manage.js"></script>
<h1><asp:Label ID="lblHeader" runat="server" /></h1>
<p><asp:Label ID="lblInformation" runat="server" /></p>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<asp:Label ID="lblInfo" runat="server" CssClass="info" />
<table class="details">
  <tr><td><asp:Label ID="lblParameter" runat="server" /></td><td><asp:TextBox ID="tbParameter" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblValue" runat="server" /></td><td><asp:TextBox ID="tbValue" runat="server" Columns="60" /></td></tr>
  <tr><td></td><td><asp:CheckBox ID="chkVisibleInLicenseViewer" runat="server" /></td></tr>
</table>
<div class="buttons">
  <a href="#" onclick="return mgAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
  <a href="#" onclick="return mgAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
</div>
<asp:HiddenField ID="hfIdLicValueSet" runat="server" />
<asp:HiddenField ID="hfIdLicValueGroup" runat="server" />
<asp:HiddenField ID="hfIdLicValuePart" runat="server" />
</asp:Content>
