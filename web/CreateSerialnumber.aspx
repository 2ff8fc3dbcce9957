<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="CreateSerialnumber" EnableEventValidation="false" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript" src="js/create.js"></script>
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/pseudo.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <div class="SubHeader"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <asp:Label ID="lblInformation" runat="server" CssClass="information" />
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:Label ID="lblInfo" runat="server" CssClass="info" />
    <asp:RegularExpressionValidator ID="revMaxTries" runat="server" ControlToValidate="tbMaxTries" ValidationExpression="\d*" Display="Dynamic" CssClass="error" />
    <asp:HiddenField ID="hfRowCount" runat="server" />
    <asp:HiddenField ID="hfCustomerResult" runat="server" />
    <asp:HiddenField ID="hfResellerResult" runat="server" />
    <div class="Section Form">
        <div class="row">
            <asp:Label ID="lblProjectname" runat="server" AssociatedControlID="ddlProjects" />
            <asp:DropDownList ID="ddlProjects" runat="server" onchange="csProjectChanged()" />
        </div>
        <div id="divModule" runat="server" class="row">
            <asp:Label ID="lblModuleID" runat="server" AssociatedControlID="ddlModules" />
            <asp:DropDownList ID="ddlModules" runat="server" onchange="csModuleChanged()" />
        </div>
        <div class="row">
            <asp:Label ID="lblCustomer" runat="server" AssociatedControlID="tbCustomer" />
            <asp:TextBox ID="tbCustomer" runat="server" ReadOnly="true" />
            <asp:Image ID="imgSearch" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" CssClass="link" onclick="crLookup(CreateSerialnumber, 'customer', 'hfCustomerResult', 'tbCustomer')" />
            <asp:Image ID="imgClearCustomer" runat="server" ImageUrl="pagecontent/img/grid_column/delete.png" CssClass="link" onclick="crClear('hfCustomerResult', 'tbCustomer')" />
        </div>
        <div id="divAdditionalDays" runat="server" class="row">
            <asp:Label ID="lblAdditionalDays" runat="server" AssociatedControlID="tbAdditionalDays" />
            <asp:TextBox ID="tbAdditionalDays" runat="server" />
        </div>
        <div id="divExpiration" runat="server" class="row">
            <asp:Label ID="lblExpiryDate" runat="server" AssociatedControlID="tbExpiryDate" />
            <asp:TextBox ID="tbExpiryDate" runat="server" />
            <ajaxToolkit:CalendarExtender ID="ceExpiryDate" runat="server" TargetControlID="tbExpiryDate" />
        </div>
        <div id="divAmount" runat="server" class="row">
            <asp:Label ID="lblAmount" runat="server" AssociatedControlID="tbAmount" />
            <asp:TextBox ID="tbAmount" runat="server" />
        </div>
        <div id="divLicenceInfo" runat="server" class="row">
            <asp:Label ID="lblLicenceInfo" runat="server" AssociatedControlID="tbLicenceInfo" />
            <asp:TextBox ID="tbLicenceInfo" runat="server" />
        </div>
        <div id="divExpiresAfterDays" runat="server" class="row">
            <asp:Label ID="lblExpiresAfterDays" runat="server" AssociatedControlID="tbExpiresAfterDays" />
            <asp:TextBox ID="tbExpiresAfterDays" runat="server" />
        </div>
        <div id="divMaxVersion" runat="server" class="row">
            <asp:Label ID="lblMaxVersion" runat="server" AssociatedControlID="tbMaxVersion" />
            <asp:TextBox ID="tbMaxVersion" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblNumberOfSNs" runat="server" AssociatedControlID="ddlNumberOfSNs" />
            <asp:DropDownList ID="ddlNumberOfSNs" runat="server" />
        </div>
    </div>
    <div class="SectionHead"><asp:Label ID="lblActivationHeader" runat="server" /></div>
    <div class="Section Form">
        <div class="row">
            <asp:Label ID="lblIsLocked" runat="server" AssociatedControlID="chkIsLocked" />
            <asp:CheckBox ID="chkIsLocked" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblMaxTries" runat="server" AssociatedControlID="tbMaxTries" />
            <asp:TextBox ID="tbMaxTries" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblExternalGroup" runat="server" AssociatedControlID="tbExternalGroup" />
            <asp:TextBox ID="tbExternalGroup" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblExternalID" runat="server" AssociatedControlID="tbExternalID" />
            <asp:TextBox ID="tbExternalID" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblReseller" runat="server" AssociatedControlID="tbReseller" />
            <asp:TextBox ID="tbReseller" runat="server" ReadOnly="true" />
            <asp:Image ID="imgSearchReseller" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" CssClass="link" onclick="crLookup(CreateSerialnumber, 'reseller', 'hfResellerResult', 'tbReseller')" />
            <asp:Image ID="imgClearReseller" runat="server" ImageUrl="pagecontent/img/grid_column/delete.png" CssClass="link" onclick="crClear('hfResellerResult', 'tbReseller')" />
        </div>
        <div class="row">
            <asp:Label ID="lblNotice" runat="server" AssociatedControlID="tbNotice" />
            <asp:TextBox ID="tbNotice" runat="server" TextMode="MultiLine" />
        </div>
        <div class="row">
            <asp:Label ID="lblKeyDetails" runat="server" AssociatedControlID="chkKeyDetails" />
            <asp:CheckBox ID="chkKeyDetails" runat="server" />
        </div>
    </div>
    <div id="divCreatedKey" runat="server" class="Section">
        <div class="SectionHead"><asp:Label ID="lblCreatedKey" runat="server" /></div>
        <asp:Label ID="lblKeys" runat="server" CssClass="Keys" />
        <asp:HyperLink ID="hlKeyFile" runat="server" />
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return crGenerate('save')"><asp:Label ID="lblSave" runat="server" /></a>
        <a href="#" class="Button" onclick="return crGenerate('createList')"><asp:Label ID="lblCreateList" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
        <asp:Label ID="lblGenerating" runat="server" CssClass="info" style="display: none;" />
    </div>
</asp:Content>
