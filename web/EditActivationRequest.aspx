<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="EditActivationRequest" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register TagPrefix="uc" TagName="EditKey" Src="~/controls/lpwaseditkey.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript" src="js/manage.js"></script>
<h1><asp:Label ID="lblHeader" runat="server" /></h1>
<p><asp:Label ID="lblInformation" runat="server" /></p>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<table class="details">
  <tr><td><asp:Label ID="lblProjectname" runat="server" /></td><td><asp:Label ID="lblProjectnameTxt" runat="server" /></td>
      <td><asp:Label ID="lblRequestTime" runat="server" /></td><td><asp:Label ID="lblRequestTimeTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblTheKey" runat="server" /></td><td><asp:HyperLink ID="hlTheKey" runat="server" /><asp:Label ID="lblTheKeyTxt" runat="server" /></td>
      <td><asp:Label ID="lblModuleId" runat="server" /></td><td><asp:Label ID="lblModuleIdTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblLicenceId" runat="server" /></td><td><asp:Label ID="lblLicenceIdTxt" runat="server" /></td>
      <td><asp:Label ID="lblRequesttype" runat="server" /></td><td><asp:Label ID="lblRequesttypeTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblCustomername" runat="server" /></td><td><asp:Label ID="lblCustomernameTxt" runat="server" /></td>
      <td><asp:Label ID="lblResult" runat="server" /></td><td><asp:Label ID="lblResultTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblEmail" runat="server" /></td><td><asp:HyperLink ID="hlEmail" runat="server" /></td>
      <td><asp:Label ID="lblIPAddresse" runat="server" /></td><td><asp:Label ID="lblIPAddresseTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblReseller" runat="server" /></td><td><asp:Label ID="lblResellerTxt" runat="server" /></td>
      <td><asp:Label ID="lblHostname" runat="server" /></td><td><asp:Label ID="lblHostnameTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblVersion" runat="server" /></td><td><asp:Label ID="lblVersionTxt" runat="server" /></td>
      <td><asp:Label ID="lblCallerType" runat="server" /></td><td><asp:Label ID="lblCallerTypeTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblNextLicCheck" runat="server" /></td><td><asp:Label ID="lblNextLicCheckTxt" runat="server" /></td>
      <td><asp:Label ID="lblNotice" runat="server" /></td><td><asp:TextBox ID="tbNotice" runat="server" TextMode="MultiLine" ReadOnly="true" /></td></tr>
</table>
<div id="divAnswers" runat="server">
  <h2><asp:Label ID="lblStatusAnswers" runat="server" /></h2>
  <asp:GridView ID="gvAnswers" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
    OnPageIndexChanging="GridViewAnswers_PageIndexChanging" OnSorting="GridViewAnswers_Sorting" />
</div>
<div id="divInstCodes" runat="server">
  <h2><asp:Label ID="lblStatusInstCodes" runat="server" /></h2>
  <asp:Label ID="lblUsedInstCodeInfo" runat="server" />
  <asp:GridView ID="gvInstCodes" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
    OnPageIndexChanging="GridViewInstCodes_PageIndexChanging" OnSorting="GridViewInstCodes_Sorting" />
</div>
<div id="divKeyDetailsHead" runat="server"><h2><asp:Label ID="lblActivationHeader" runat="server" /></h2></div>
<div id="divKeyDetails" runat="server">
  <uc:EditKey ID="ekcObject" runat="server" />
</div>
<asp:HiddenField ID="hfIdWASRequest" runat="server" />
<asp:HiddenField ID="hfIdWASActivation" runat="server" />
<asp:HiddenField ID="hfPageCount" runat="server" />
</asp:Content>
