<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="EmailSettings" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_mail.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <div class="SubHeader"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <div class="information"><asp:Label ID="lblInformation" runat="server" /></div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <div class="Section Form">
        <div class="row"><asp:Label ID="lblServer" runat="server" AssociatedControlID="tbServer" /><asp:TextBox ID="tbServer" runat="server" /></div>
        <div class="row"><asp:Label ID="lblPort" runat="server" AssociatedControlID="tbPort" /><asp:TextBox ID="tbPort" runat="server" /></div>
        <div class="row"><asp:Label ID="lblAccount" runat="server" AssociatedControlID="tbAccount" /><asp:TextBox ID="tbAccount" runat="server" /></div>
        <div class="row"><asp:Label ID="lblPassword" runat="server" AssociatedControlID="tbPassword" /><asp:TextBox ID="tbPassword" runat="server" TextMode="Password" /></div>
        <div class="row"><asp:Label ID="lblRepetition" runat="server" AssociatedControlID="tbRepetition" /><asp:TextBox ID="tbRepetition" runat="server" TextMode="Password" /></div>
        <div class="row"><asp:Label ID="lblSender" runat="server" AssociatedControlID="tbSender" /><asp:TextBox ID="tbSender" runat="server" /></div>
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
</asp:Content>
