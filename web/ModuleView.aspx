<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ModuleView" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript" src="js/manage.js"></script>
<h1><asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/multiple.png" /> <asp:Label ID="lblHeader" runat="server" /></h1>
<p><asp:Label ID="lblInformation" runat="server" /></p>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<asp:Label ID="lblInfo" runat="server" CssClass="info" />
<h2><asp:Label ID="lblSubHeader" runat="server" /></h2>
<table class="details">
  <tr><td><asp:Label ID="lblModuleId" runat="server" /></td><td><asp:DropDownList ID="ddlModuleId" runat="server" onchange="mgModuleChanged(this)" /></td></tr>
  <tr><td><asp:Label ID="lblModuleName" runat="server" /></td><td><asp:TextBox ID="tbModuleName" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblModuleType" runat="server" /></td><td><asp:TextBox ID="tbModuleType" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblNumberOfLicenses" runat="server" /></td><td><asp:TextBox ID="tbNumberOfLicenses" runat="server" />
    <asp:DropDownList ID="ddlValue" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblValidUntilDay" runat="server" /></td><td><asp:TextBox ID="tbValidUntilDay" runat="server" />
    <ajaxToolkit:CalendarExtender ID="ceValidUntilDay" runat="server" TargetControlID="tbValidUntilDay" /></td></tr>
  <tr><td><asp:Label ID="lblValidUntil" runat="server" /></td><td><asp:TextBox ID="tbValidUntil" runat="server" /></td></tr>
  <tr><td></td><td><asp:CheckBox ID="chkDemo" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblInternalFlag" runat="server" /></td><td><asp:TextBox ID="tbInternalFlag" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblActivationState" runat="server" /></td><td><asp:DropDownList ID="ddlActivationState" runat="server" /></td></tr>
</table>
<div class="buttons">
  <a href="#" onclick="return mgAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
  <a href="#" onclick="return mgAction('activate')"><asp:Label ID="lblSaveAndActivate" runat="server" /></a>
  <a href="#" onclick="return mgAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
</div>
<asp:HiddenField ID="hfIdLicValueGroup" runat="server" />
<asp:HiddenField ID="hfIdLicValueSet" runat="server" />
<asp:HiddenField ID="hfProjectname" runat="server" />
<asp:HiddenField ID="hfModuleType" runat="server" />
<script type="text/javascript">mgModuleTypeInit();</script>
</asp:Content>
