<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="frmSecuritySettings" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_securityshield.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <div class="SubHeader"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <div class="information"><asp:Label ID="lblInformation" runat="server" /></div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:Label ID="lblInfo" runat="server" CssClass="info" />
    <div class="Section Form">
        <div class="row"><asp:Label ID="lblIPAdresses" runat="server" AssociatedControlID="tbIPAdresses" /><asp:TextBox ID="tbIPAdresses" runat="server" TextMode="MultiLine" /></div>
        <div class="row"><asp:Label ID="lblPassword" runat="server" AssociatedControlID="tbPassword" /><asp:TextBox ID="tbPassword" runat="server" TextMode="Password" /></div>
    </div>
    <div class="SectionHead"><asp:Label ID="lblKeyGeneratorSettings" runat="server" /></div>
    <div class="Section Form">
        <div class="row"><asp:CheckBox ID="chkKeyGeneratorLimitation" runat="server" />
            <asp:TextBox ID="tbKeyGeneratorRequests" runat="server" Columns="5" />
            <asp:Label ID="lblKeyGeneratorEvery" runat="server" />
            <asp:TextBox ID="tbKeyGeneratorInterval" runat="server" Columns="5" />
            <asp:DropDownList ID="ddlKeyGeneratorIntervalType" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkHTTPS" runat="server" /></div>
        <div class="row"><asp:Label ID="lblPasswordKG" runat="server" AssociatedControlID="tbPasswordKG" /><asp:TextBox ID="tbPasswordKG" runat="server" TextMode="Password" /></div>
    </div>
    <div class="SectionHead"><asp:Label ID="lblSendCustomerInfoSettings" runat="server" /></div>
    <div class="Section Form">
        <div class="row"><asp:CheckBox ID="chkSendCustomerInfoLimitation" runat="server" />
            <asp:TextBox ID="tbSendCustomerInfoRequests" runat="server" Columns="5" />
            <asp:Label ID="lblSendCustomerInfoEvery" runat="server" />
            <asp:TextBox ID="tbSendCustomerInfoInterval" runat="server" Columns="5" />
            <asp:DropDownList ID="ddlSendCustomerInfoIntervalType" runat="server" /></div>
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
    <asp:HiddenField ID="hfTmp" runat="server" />
    <asp:HiddenField ID="hfTmpKG" runat="server" />
    <script type="text/javascript">
        // Password boxes are sent empty: they show the stored passwords, so saving without typing keeps them.
        if (asField("tbPassword").value == "") asField("tbPassword").value = asField("hfTmp").value;
        if (asField("tbPasswordKG").value == "") asField("tbPasswordKG").value = asField("hfTmpKG").value;
    </script>
</asp:Content>
