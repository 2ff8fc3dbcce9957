<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ManageCustomer" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript" src="js/manage.js"></script>
<h1><asp:Label ID="lblHeader" runat="server" /></h1>
<p><asp:Label ID="lblInformation" runat="server" /></p>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<asp:Label ID="lblInfo" runat="server" CssClass="info" />
<h2><asp:Label ID="lblSubHeader" runat="server" /></h2>
<table class="details">
  <tr><td><asp:Label ID="lblCompanyname" runat="server" /></td><td><asp:TextBox ID="tbCompanyname" runat="server" /></td>
      <td><asp:Label ID="lblCustomerNumber" runat="server" /></td><td><asp:TextBox ID="tbCustomerNumber" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblJobTitle" runat="server" /></td><td><asp:TextBox ID="tbJobTitle" runat="server" /></td>
      <td><asp:Label ID="lblAcademicTitle" runat="server" /></td><td><asp:TextBox ID="tbAcademicTitle" runat="server" /> <asp:TextBox ID="tbSalutation" runat="server" Columns="8" /></td></tr>
  <tr><td><asp:Label ID="lblFirstname" runat="server" /></td><td><asp:TextBox ID="tbFirstname" runat="server" /></td>
      <td><asp:Label ID="lblLastname" runat="server" /></td><td><asp:TextBox ID="tbLastname" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblStreetAddress1" runat="server" /></td><td><asp:TextBox ID="tbStreetAddress1" runat="server" /></td>
      <td><asp:Label ID="lblStreetAddress2" runat="server" /></td><td><asp:TextBox ID="tbStreetAddress2" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblZip" runat="server" /></td><td><asp:TextBox ID="tbZip" runat="server" /></td>
      <td><asp:Label ID="lblCity" runat="server" /></td><td><asp:TextBox ID="tbCity" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblState" runat="server" /></td><td><asp:TextBox ID="tbState" runat="server" /></td>
      <td><asp:Label ID="lblCountry" runat="server" /></td><td><asp:DropDownList ID="ddlCountries" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblPhone1" runat="server" /></td><td><asp:TextBox ID="tbPhone1" runat="server" /></td>
      <td><asp:Label ID="lblPhone2" runat="server" /></td><td><asp:TextBox ID="tbPhone2" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblEmail" runat="server" /></td><td><asp:TextBox ID="tbEmail" runat="server" /></td>
      <td><asp:Label ID="lblWebAddress" runat="server" /></td><td><asp:TextBox ID="tbWebAddress" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblLanguage" runat="server" /></td><td><asp:DropDownList ID="ddlLanguages" runat="server" /></td>
      <td><asp:Label ID="lblProjectname" runat="server" /></td><td><asp:TextBox ID="tbProjectname" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblCustomer1" runat="server" /></td><td><asp:TextBox ID="tbCustomer1" runat="server" /></td>
      <td><asp:Label ID="lblCustomer2" runat="server" /></td><td><asp:TextBox ID="tbCustomer2" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblNewsletter1" runat="server" /></td><td colspan="3"><asp:CheckBox ID="chkNewsletter1" runat="server" />
      <asp:CheckBox ID="chkNewsletter2" runat="server" /> <asp:CheckBox ID="chkNewsletter3" runat="server" /> <asp:CheckBox ID="chkNewsletter4" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblCompanyId" runat="server" /></td><td><asp:Label ID="lblResourceIdHeader" runat="server" /></td></tr>
</table>
<p>
  <asp:Label ID="lblCreated" runat="server" /> <asp:Label ID="lblCreatedTxt" runat="server" />
  <asp:Label ID="lblCreatedBy" runat="server" /> <asp:Label ID="lblCreatedByTxt" runat="server" />
  <asp:Label ID="lblModified" runat="server" /> <asp:Label ID="lblModifiedTxt" runat="server" />
  <asp:Label ID="lblModifiedBy" runat="server" /> <asp:Label ID="lblModifiedByTxt" runat="server" />
</p>
<div class="buttons">
  <a href="#" onclick="return mgAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
  <a href="#" onclick="return mgAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
  <button id="btnDelete" runat="server" type="button" onclick="mgDoDelete('cust', 'hfDeleteQuestion')"><img id="imgDelete" runat="server" src="pagecontent/img/grid_column/garbage.png" alt="" /><asp:Label ID="lblDelete" runat="server" /></button>
</div>
<p>
  <asp:HyperLink ID="hlAddKey" runat="server" /> | <asp:HyperLink ID="hlCreateSN" runat="server" /> | <asp:HyperLink ID="hlCreateAK" runat="server" />
</p>
<h2><asp:Label ID="lblActivationHeader" runat="server" /></h2>
<a href="#" onclick="mgLookup(ManageCustomer, 'entrykey', 'tbKey', null, mgVal('tbProjectname'), true); return false;"><img src="pagecontent/img/magnifying_glass_small.png" alt="" /><asp:Label ID="lblSearchKey" runat="server" /></a>
<asp:GridView ID="gvActivations" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
  OnPageIndexChanging="gvActivations_PageIndexChanging" OnSorting="gvActivations_Sorting" />
<h2><asp:Label ID="lblLicenceFileHEader" runat="server" /></h2>
<a href="#" onclick="return mgShow('divCopy', true)"><img src="pagecontent/img/magnifying_glass_small.png" alt="" /><asp:Label ID="lblSearchLicFile" runat="server" /></a>
<div id="divCopy" style="display:none">
  <p><asp:Label ID="lblCopyInfo" runat="server" /></p>
  <asp:Label ID="lblCopyLicense" runat="server" /> <asp:TextBox ID="tbCopyLicense" runat="server" ReadOnly="true" />
  <img src="pagecontent/img/magnifying_glass_small.png" alt="lookup" style="cursor:pointer" onclick="mgLookup(ManageCustomer, 'copylicense', 'hfCopyLicense', 'tbCopyLicense', mgVal('tbProjectname'))" />
  <asp:Label ID="lblCopyLicenseKey" runat="server" /> <asp:TextBox ID="tbCopyLicenseKey" runat="server" />
  <a href="#" onclick="return mgAction('doCopy')"><asp:Label ID="lblDoCopyLicense" runat="server" /></a>
  <a href="#" onclick="return mgShow('divCopy', false)"><asp:Label ID="lblCancelCopy" runat="server" /></a>
</div>
<asp:GridView ID="gvLicenseFiles" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
  OnPageIndexChanging="gvLicenseFiles_PageIndexChanging" OnSorting="gvLicenseFiles_Sorting" />
<asp:HiddenField ID="hfCustomerId" runat="server" />
<asp:HiddenField ID="hfMode" runat="server" />
<asp:HiddenField ID="hfOrigin" runat="server" />
<asp:HiddenField ID="hfOriginId" runat="server" />
<asp:HiddenField ID="hfPageCount" runat="server" />
<asp:HiddenField ID="hfDelId" runat="server" />
<asp:HiddenField ID="hfDelQ" runat="server" />
<asp:HiddenField ID="hfDeleteQuestion" runat="server" />
<asp:HiddenField ID="hfDoDelete" runat="server" />
<asp:HiddenField ID="hfCopyLicense" runat="server" />
<asp:HiddenField ID="hfRefAlreadyExist" runat="server" />
<asp:HiddenField ID="hfReferencedIds" runat="server" />
<asp:HiddenField ID="tbKey" runat="server" />
<script type="text/javascript">window.addEventListener("load", mgAskKeyDelete);</script>
</asp:Content>
