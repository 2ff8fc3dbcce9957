<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="LicenseView" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript" src="js/manage.js"></script>
<h1><asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_licencefiles.png" /> <asp:Label ID="lblHeader" runat="server" />
  <asp:Image ID="imgLicenseLocked" runat="server" ImageUrl="pagecontent/img/grid_column/lock_error.png" /></h1>
<p><asp:Label ID="lblInformation" runat="server" /></p>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<asp:Label ID="lblInfo" runat="server" CssClass="info" />
<table class="details">
  <tr><td><asp:Label ID="lblProjectnameHead" runat="server" /></td><td><asp:Label ID="lblProjectnameHeadTxt" runat="server" /></td>
      <td><asp:Label ID="lblKey" runat="server" /></td><td><asp:HyperLink ID="hlKey" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblFileDescription" runat="server" /></td><td><asp:Label ID="lblFileDescriptionTxt" runat="server" /></td>
      <td><asp:Label ID="lblLastUpload" runat="server" /></td><td><asp:Label ID="lblLastUploadTxt" runat="server" /></td></tr>
  <tr><td><div id="divActCustHead" runat="server"><asp:Label ID="lblLicCustomer" runat="server" /></div></td>
      <td><div id="divActCust" runat="server"><asp:HyperLink ID="hlLicCustomer" runat="server" /><asp:Label ID="lblLicCustomerTxt" runat="server" /></div></td>
      <td><asp:Label ID="lblLastDownload" runat="server" /></td><td><asp:Label ID="lblLastDownloadTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblSecurityLevel" runat="server" /></td><td><asp:TextBox ID="tbSecurityLevel" runat="server" ReadOnly="true" /></td>
      <td><asp:Label ID="lblLicenseFileId" runat="server" /></td><td><asp:TextBox ID="tbLicenseFileId" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblLicenseFileVersion" runat="server" /></td><td><asp:TextBox ID="tbLicenseFileVersion" runat="server" /></td>
      <td><asp:Label ID="lblLicenseFileDate" runat="server" /></td><td><asp:TextBox ID="tbLicenseFileDate" runat="server" /></td></tr>
</table>
<ajaxToolkit:Accordion ID="accLicenseFile" runat="server" SelectedIndex="2">
<Panes>
<ajaxToolkit:AccordionPane ID="accPnlBasicInfo" runat="server">
<Header><h2><asp:Image ID="imgHeaderBasicInfo" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/license.png" /> <asp:Label ID="lblHeaderBasicInfo" runat="server" /></h2></Header>
<Content>
<table class="details">
  <tr><td><asp:Label ID="lblProjectname" runat="server" /></td><td><asp:TextBox ID="tbProjectname" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblCustomer" runat="server" /></td><td><asp:TextBox ID="tbCustomer" runat="server" />
    <asp:Image ID="imgSearch" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" AlternateText="lookup" style="cursor:pointer"
      onclick="mgLookup(LicenseView, 'customer', 'hfCustomerResult', 'tbCustomer', mgVal('tbProjectname'), true)" />
    <asp:ImageButton ID="imgbtnClearCustomer" runat="server" ImageUrl="pagecontent/img/grid_column/delete.png" AlternateText="clear" OnClick="imgbtnClearCustomer_Click" /></td></tr>
  <tr><td><asp:Label ID="lblCopyProtection" runat="server" /></td><td><asp:DropDownList ID="ddlCopyProtection" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblManufacturer" runat="server" /></td><td><asp:TextBox ID="tbManufacturer" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblVersion" runat="server" /></td><td><asp:TextBox ID="tbVersion" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblInstCode" runat="server" /></td><td><asp:TextBox ID="tbInstCode" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblReseller" runat="server" /></td><td><asp:TextBox ID="tbReseller" runat="server" />
    <asp:Image ID="imgResSearch" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" AlternateText="lookup" style="cursor:pointer"
      onclick="mgLookup(LicenseView, 'reseller', 'hfResellerResult', 'tbReseller', mgVal('tbProjectname'), true)" />
    <asp:ImageButton ID="imgbtnClearReseller" runat="server" ImageUrl="pagecontent/img/grid_column/delete.png" AlternateText="clear" OnClick="imgbtnClearReseller_Click" /></td></tr>
</table>
</Content>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="accPnlAdditionalInfo" runat="server">
<Header><h2><asp:Image ID="imgHeaderAdditionalInfo" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/manage.png" /> <asp:Label ID="lblHeaderAdditionalInfo" runat="server" /></h2></Header>
<Content>
<table class="details">
  <tr><td colspan="2"><asp:CheckBox ID="chkManipulationRecognition" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblModeOfManipulationRecognition" runat="server" /></td><td><asp:DropDownList ID="ddlModeOfManipulationRecognition" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblInternalFlagLicenseFile" runat="server" /></td><td><asp:TextBox ID="tbInternalFlagLicenseFile" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblActivationServerURL" runat="server" /></td><td><asp:TextBox ID="tbActivationServerURL" runat="server" Columns="60" />
    <asp:CheckBox ID="chkAllowURLChangings" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblLicenseControlMode" runat="server" /></td><td><asp:DropDownList ID="ddlLicenseControlMode" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblLicenseControlEnds" runat="server" /></td><td><asp:TextBox ID="tbLicenseControlEnds" runat="server" />
    <ajaxToolkit:CalendarExtender ID="ceLicenseControlEnds" runat="server" TargetControlID="tbLicenseControlEnds" /></td></tr>
  <tr><td><asp:Label ID="lblNextLicenseControl" runat="server" /></td><td><asp:TextBox ID="tbNextLicenseControl" runat="server" />
    <ajaxToolkit:CalendarExtender ID="ceNextLicenseControl" runat="server" TargetControlID="tbNextLicenseControl" /></td></tr>
  <tr><td><asp:Label ID="lblConcurrentUserStep" runat="server" /></td><td><asp:DropDownList ID="ddlConcurrentUserStep" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblCheckIntervall" runat="server" /></td><td><asp:TextBox ID="tbCheckIntervall" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblTolerancePercentage" runat="server" /></td><td><asp:TextBox ID="tbTolerancePercentage" runat="server" /></td></tr>
  <tr><td colspan="2"><asp:CheckBox ID="chkAllowSetVal" runat="server" /></td></tr>
</table>
</Content>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="accPnlModules" runat="server">
<Header><h2><asp:Image ID="imgHeaderModules" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/multiple.png" /> <asp:Label ID="lblHeaderModules" runat="server" /></h2></Header>
<Content>
<asp:ImageButton ID="imgBtnAddModule" runat="server" ImageUrl="pagecontent/img/add.png" AlternateText="add" OnClick="imgBtnAddModule_Click" />
<asp:GridView ID="gvModules" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
  OnPageIndexChanging="gvModules_PageIndexChanging" OnSorting="gvModules_Sorting" />
</Content>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="accPnlData" runat="server">
<Header><h2><asp:Image ID="imgHeaderData" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/keylist.png" /> <asp:Label ID="lblHeaderData" runat="server" /></h2></Header>
<Content>
<asp:ImageButton ID="imgBtnAddData" runat="server" ImageUrl="pagecontent/img/add.png" AlternateText="add" OnClick="imgBtnAddData_Click" />
<asp:GridView ID="gvData" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
  OnPageIndexChanging="gvData_PageIndexChanging" OnSorting="gvData_Sorting" />
</Content>
</ajaxToolkit:AccordionPane>
</Panes>
</ajaxToolkit:Accordion>
<div class="buttons">
  <a href="#" onclick="return mgAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
  <a href="#" onclick="return mgAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
  <a href="#" onclick="return mgShow('divCopy', true)"><asp:Label ID="lblCopyLicense" runat="server" /></a>
  <a href="#" onclick="return mgAction('delete', 'hfDeleteLicenseFileQuestion')"><img id="imgDelete" runat="server" src="pagecontent/img/grid_column/garbage.png" alt="" /><asp:Label ID="lblDeleteLicense" runat="server" /></a>
</div>
<div id="divCopy" style="display:none">
  <p><asp:Label ID="lblCopyInfo" runat="server" /></p>
  <asp:Label ID="lblCopyLicenseDesc" runat="server" />
  <asp:TextBox ID="tbCopyLicenseKey" runat="server" />
  <asp:Image ID="imgKey" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" AlternateText="lookup" style="cursor:pointer"
    onclick="mgLookup(LicenseView, 'entrykey', '', 'tbCopyLicenseKey', mgVal('tbProjectname'), true)" />
  <a href="#" onclick="return mgAction('copy')"><asp:Label ID="lblDoCopyLicense" runat="server" /></a>
  <a href="#" onclick="return mgShow('divCopy', false)"><asp:Label ID="lblCancelCopy" runat="server" /></a>
</div>
<asp:HiddenField ID="hfIdLicValueSet" runat="server" />
<asp:HiddenField ID="hfIdModule" runat="server" />
<asp:HiddenField ID="hfDeleteModuleQuestion" runat="server" />
<asp:HiddenField ID="hfIdData" runat="server" />
<asp:HiddenField ID="hfDeleteDataQuestion" runat="server" />
<asp:HiddenField ID="hfCustomerResult" runat="server" />
<asp:HiddenField ID="hfDeleteLicenseFileQuestion" runat="server" />
<asp:HiddenField ID="hfMainModuleId" runat="server" />
<asp:HiddenField ID="hfResellerResult" runat="server" />
</asp:Content>
