<%@ Control Language="C#" AutoEventWireup="true" Inherits="MelriRa.LPWASEditKey" %>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<asp:Label ID="lblInfo" runat="server" CssClass="info" />
<table class="details">
  <tr><td><asp:Label ID="lblProjectname" runat="server" /></td><td><asp:Label ID="lblProjectnameTxt" runat="server" /></td>
      <td><asp:Label ID="lblTheKey" runat="server" /></td><td><asp:Label ID="lblTheKeyTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblModuleId" runat="server" /></td><td><asp:Label ID="lblModuleIdTxt" runat="server" /></td>
      <td><asp:Label ID="lblKeytype" runat="server" /></td><td><asp:Label ID="lblKeytypeTxt" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblTries" runat="server" /></td><td><asp:Label ID="lblTriesTxt" runat="server" /></td>
      <td><asp:Label ID="lblMaxTries" runat="server" /></td><td><asp:TextBox ID="tbMaxTries" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblCheckLicenceDays" runat="server" /></td><td><asp:TextBox ID="tbCheckLicenceDays" runat="server" />
        <asp:CheckBox ID="chkCancelCheckLic" runat="server" onclick="mgCancelCheckLic()" /></td>
      <td colspan="2"><asp:CheckBox ID="chkIsLocked" runat="server" /> <asp:CheckBox ID="chkAbuse" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblCustomernameAct" runat="server" /></td>
      <td><asp:HyperLink ID="hlCustomernameAct" runat="server" /><asp:Label ID="lblCustomernameActTxt" runat="server" />
        <asp:Image ID="imgSearch" runat="server" ImageUrl="~/pagecontent/img/magnifying_glass_small.png" AlternateText="lookup" style="cursor:pointer"
          onclick="mgLookup(LPWASEditKey, 'customer', 'hfCustomerResult', 'lblCustomernameActTxt')" />
        <asp:ImageButton ID="imgbtnClearCustomer" runat="server" ImageUrl="~/pagecontent/img/grid_column/delete.png" AlternateText="clear" OnClick="imgbtnClearCustomer_Click" /></td>
      <td><asp:Label ID="lblLinkedReseller" runat="server" /></td>
      <td><asp:HyperLink ID="hlLinkedReseller" runat="server" /><asp:Label ID="lblLinkedResellerTxt" runat="server" />
        <asp:Image ID="imgSearchLinkedReseller" runat="server" ImageUrl="~/pagecontent/img/magnifying_glass_small.png" AlternateText="lookup" style="cursor:pointer"
          onclick="mgLookup(LPWASEditKey, 'reseller', 'hfLinkedResellerResult', 'lblLinkedResellerTxt')" />
        <asp:ImageButton ID="imgbtnLinkedReseller" runat="server" ImageUrl="~/pagecontent/img/grid_column/delete.png" AlternateText="clear" OnClick="imgbtnClearLinkedReseller_Click" /></td></tr>
  <tr><td><asp:Label ID="lblEmailAct" runat="server" /></td><td><asp:HyperLink ID="hlEmailAct" runat="server" /></td>
      <td><asp:Label ID="lblReseller" runat="server" /></td><td><asp:TextBox ID="tbReseller" runat="server" /></td></tr>
  <tr><td><asp:Label ID="lblNotice" runat="server" /></td><td colspan="3"><asp:TextBox ID="tbNotice" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
</table>
<div id="divPK" runat="server">
  <asp:Label ID="lblExternalGroup" runat="server" /> <asp:Label ID="lblExternalGroupTxt" runat="server" />
  <asp:Label ID="lblExternalId" runat="server" /> <asp:Label ID="lblExternalIdTxt" runat="server" />
</div>
<div id="divM" runat="server">
  <span id="spnPH" runat="server"></span>
  <div id="divLicenceInfo" runat="server"><asp:Label ID="lblLicenceInfo" runat="server" /> <asp:TextBox ID="tbLicenceInfo" runat="server" /></div>
  <div id="divExpiresAfterDays" runat="server"><asp:Label ID="lblExpiresAfterDays" runat="server" /> <asp:TextBox ID="tbExpiresAfterDays" runat="server" /></div>
  <div id="divMaxVersion" runat="server"><asp:Label ID="lblMaxVersion" runat="server" /> <asp:TextBox ID="tbMaxVersion" runat="server" /></div>
</div>
<p>
  <asp:Label ID="lblCreated" runat="server" /> <asp:Label ID="lblCreatedTxt" runat="server" />
  <asp:HyperLink ID="hlCreatedBy" runat="server" /><asp:Label ID="lblCreatedBy" runat="server" />
  <asp:Label ID="lblModified" runat="server" /> <asp:Label ID="lblModifiedTxt" runat="server" />
  <asp:HyperLink ID="hlModifiedBy" runat="server" />
</p>
<div class="buttons">
  <a href="#" onclick="return mgAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
  <a href="#" onclick="return mgAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
  <button id="btnDelete" runat="server" type="button" onclick="mgAction('delete', 'hfDeleteKeyQuestion')"><asp:Label ID="lblDelete" runat="server" /></button>
  <button id="btnMoreDetails" runat="server" type="button"><asp:HyperLink ID="hlMoreDetails" runat="server"><asp:Label ID="lblMoreDetails" runat="server" /></asp:HyperLink></button>
</div>
<asp:HiddenField ID="hfCustomerResult" runat="server" />
<asp:HiddenField ID="hfLinkedResellerResult" runat="server" />
<asp:HiddenField ID="hfDeleteKeyQuestion" runat="server" />
<asp:HiddenField ID="hfIsAbused" runat="server" />
