<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ManageUser" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript" src="js/manage.js"></script>
<h1><asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_manageuser.png" /> <asp:Label ID="lblHeader" runat="server" /></h1>
<p><asp:Label ID="lblInformation" runat="server" /></p>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<asp:Label ID="lblInfo" runat="server" CssClass="info" />
<h2><asp:Label ID="lblSubHeader" runat="server" /></h2>
<p>
  <button id="btnUS" runat="server" type="button"><asp:HyperLink ID="hlUserSettings2" runat="server" /></button>
  <button id="btnCP" runat="server" type="button"><asp:HyperLink ID="hlChangePassword" runat="server" /></button>
  <button id="btnCVMS" runat="server" type="button"><asp:HyperLink ID="hlCustomizeViewAndModifyScreen" runat="server" /></button>
</p>
<h3><asp:Label ID="lblLoginData" runat="server" /></h3>
<table class="details">
  <tr><td><asp:Label ID="lblLastName" runat="server" /> *</td><td><asp:TextBox ID="tbLastName" runat="server" /></td>
      <td><asp:Label ID="lblFirstName" runat="server" /></td><td><asp:TextBox ID="tbFirstName" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblAlias" runat="server" /> *</td><td><asp:TextBox ID="tbAlias" runat="server" /></td>
      <td><asp:Label ID="lblUsername" runat="server" /> *</td><td><asp:TextBox ID="tbUsername" runat="server" /></td></tr>
</table>
<h3><asp:Label ID="lblOtherData" runat="server" /></h3>
<table class="details">
  <tr><td><asp:Label ID="lblEMail" runat="server" /> *</td><td><asp:TextBox ID="tbEmail" runat="server" /></td>
      <td><asp:Label ID="lblIPAddress" runat="server" /></td><td><asp:TextBox ID="tbIPAddress" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblSessionTimeout" runat="server" /></td><td><asp:TextBox ID="tbSessionTimeout" runat="server" />
        <ajaxToolkit:FilteredTextBoxExtender ID="fteSessionTimeout" runat="server" TargetControlID="tbSessionTimeout" FilterType="Numbers" /></td>
      <td><asp:Label ID="lblLastLoginTxt" runat="server" /></td><td><asp:Label ID="lblLastLogin" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblLanguage" runat="server" /></td><td><asp:DropDownList ID="ddlLanguages" runat="server" /></td>
      <td><asp:Label ID="lblDefaultProject" runat="server" /></td><td><asp:DropDownList ID="ddlDefaultProject" runat="server" /></td></tr>
</table>
<h3><asp:Label ID="lblRights" runat="server" /></h3>
<p>
  <asp:CheckBox ID="chkAdminUser" runat="server" /> <asp:CheckBox ID="chkViewAndModify" runat="server" /> <asp:CheckBox ID="chkCanTools" runat="server" />
  <asp:CheckBox ID="chkCreateKeys" runat="server" /> <asp:CheckBox ID="chkReports" runat="server" /> <asp:CheckBox ID="chkActive" runat="server" />
</p>
<p>
  <asp:Label ID="lblProjects" runat="server" /> <asp:CheckBox ID="chkAllProjects" runat="server" />
  <asp:LinkButton ID="lbProjects" runat="server" OnClientClick="mgProjects(); return false;" />
  <asp:Label ID="lblNoProjectsAssigned" runat="server" CssClass="error" />
</p>
<p>* <asp:Label ID="lblReqInfo" runat="server" /></p>
<div class="buttons">
  <a href="#" onclick="return mgAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
  <a href="#" onclick="return mgAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
  <button id="btnDelete" runat="server" type="button" onclick="mgAction('delete', 'hfDeleteQuestion')"><asp:Label ID="lblDelete" runat="server" /></button>
  <button id="btnResetPassword" runat="server" type="button" onclick="mgAction('reset', 'hfResetQuestion')"><img id="imgResetPassword" runat="server" src="pagecontent/img/newlayout/submenu_group_icons/keyicon.png" alt="" width="16" /><asp:Label ID="lblResetPassword" runat="server" /></button>
</div>
<asp:HiddenField ID="hfDeleteQuestion" runat="server" />
<asp:HiddenField ID="hfResetQuestion" runat="server" />
<asp:HiddenField ID="hfPageCount" runat="server" />
<asp:HiddenField ID="hfUserId" runat="server" />
<asp:HiddenField ID="hfProjects" runat="server" />
<asp:HiddenField ID="hfProjectError" runat="server" />
<asp:HiddenField ID="hfReloadProjects" runat="server" />
</asp:Content>
