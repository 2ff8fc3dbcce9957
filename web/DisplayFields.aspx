<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="DisplayFields" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader"><asp:Label ID="lblHeader" runat="server" /></div>
    <div class="Links">
        <asp:HyperLink ID="hlChangePassword" runat="server" />
        <asp:HyperLink ID="hlUserSettings" runat="server" />
        <asp:DropDownList ID="ddlUsers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUsers_SelectedIndexChanged" />
    </div>
    <div class="information"><asp:Label ID="lblInformation" runat="server" /></div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:Label ID="lblInfo" runat="server" CssClass="info" />
    <div class="SectionHead"><asp:Label ID="lblHeaderAct" runat="server" /></div>
    <div class="Section Form">
        <div class="row"><asp:CheckBox ID="chkEntrykey" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkProjectnameAct" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkModuleIDAct" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkKeytype" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkIsLocked" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkTries" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkMaxTries" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkCheckLicenceDays" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkExternalGroup" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkExternalID" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkCustomerNameAct" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkEmailAct" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkResellerAct" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkCountry" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkCreated" runat="server" /></div>
    </div>
    <div class="SectionHead"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <div class="Section Form">
        <div class="row"><asp:CheckBox ID="chkRequestTime" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkProjectname" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkModuleID" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkRequesttype" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkResult" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkTheKey" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkCustomername" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkEMail" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkIPAddress" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkLicenceID" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkFileVersion" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkFileDate" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkLPVersion" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkOEMname" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkRunNo" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkReseller" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkVersion" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkCallerType" runat="server" /></div>
    </div>
    <div class="SectionHead"><asp:Label ID="lblGeneralHeader" runat="server" /></div>
    <div class="Section Form">
        <div class="row"><asp:CheckBox ID="chkShowModulename" runat="server" /></div>
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
</asp:Content>
