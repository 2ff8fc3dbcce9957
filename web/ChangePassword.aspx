<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ChangePassword" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader"><asp:Label ID="lblHeader" runat="server" /></div>
    <div class="SubHeader"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <div class="Links">
        <asp:HyperLink ID="hlUserSettings2" runat="server" />
        <asp:HyperLink ID="hlCustomizeViewAndModifyScreen" runat="server" />
        <asp:DropDownList ID="ddlUsers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUsers_SelectedIndexChanged" />
    </div>
    <div id="divAddInfo" runat="server" class="information"><asp:Label ID="lblInformation" runat="server" /></div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:Label ID="lblInfo" runat="server" CssClass="info" />
    <div class="Section Form">
        <div class="row"><asp:Label ID="lblUsername" runat="server" /><asp:Label ID="lblUsernameTxt" runat="server" /></div>
        <div id="divOldPwd" runat="server" class="row">
            <asp:Label ID="LabelOldPwd" runat="server" AssociatedControlID="tbOldPassword" />
            <asp:TextBox ID="tbOldPassword" runat="server" TextMode="Password" />
        </div>
        <div class="row">
            <asp:Label ID="LabelNewPwd" runat="server" AssociatedControlID="tbNewPassword" />
            <asp:TextBox ID="tbNewPassword" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidatorNewPassword" runat="server" ControlToValidate="tbNewPassword" Display="Dynamic" />
        </div>
        <div class="row">
            <asp:Label ID="LabelRep" runat="server" AssociatedControlID="tbRepetition" />
            <asp:TextBox ID="tbRepetition" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidatorRepetition" runat="server" ControlToValidate="tbRepetition" Display="Dynamic" />
        </div>
        <div id="divEmail" runat="server" class="row">
            <asp:Label ID="lblEmail" runat="server" AssociatedControlID="tbEmail" />
            <asp:TextBox ID="tbEmail" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblLanguage" runat="server" AssociatedControlID="ddlLanguages" />
            <asp:DropDownList ID="ddlLanguages" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblDateFormat" runat="server" AssociatedControlID="ddlDateFormat" />
            <asp:DropDownList ID="ddlDateFormat" runat="server" />
        </div>
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
</asp:Content>
