<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="UserSettings" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader"><asp:Label ID="lblHeader" runat="server" /></div>
    <div class="SubHeader"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <div class="Links">
        <asp:HyperLink ID="hlChangePassword" runat="server" />
        <asp:HyperLink ID="hlCustomizeViewAndModifyScreen" runat="server" />
        <asp:DropDownList ID="ddlUsers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUsers_SelectedIndexChanged" />
    </div>
    <div class="information"><asp:Label ID="lblInformation" runat="server" /></div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:Label ID="lblInfo" runat="server" CssClass="info" />
    <div class="Section Form">
        <div class="row">
            <asp:Label ID="lblGridItemsCount" runat="server" AssociatedControlID="TextBoxGridItemsCount" />
            <asp:TextBox ID="TextBoxGridItemsCount" runat="server" />
            <asp:RequiredFieldValidator ID="rfvGridItemsCount" runat="server" ControlToValidate="TextBoxGridItemsCount" Display="Dynamic" />
        </div>
        <div class="row">
            <asp:Label ID="lblDateFormat" runat="server" AssociatedControlID="ddlDateFormat" />
            <asp:DropDownList ID="ddlDateFormat" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblLanguage" runat="server" AssociatedControlID="ddlLanguages" />
            <asp:DropDownList ID="ddlLanguages" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblDefaultProject" runat="server" AssociatedControlID="ddlDefaultProject" />
            <asp:DropDownList ID="ddlDefaultProject" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblTransactionPeriodInMonths" runat="server" AssociatedControlID="ddlTransactionPeriodInMonths" />
            <asp:DropDownList ID="ddlTransactionPeriodInMonths" runat="server" />
        </div>
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
</asp:Content>
