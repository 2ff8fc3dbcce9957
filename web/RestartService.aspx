<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="RestartService" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_restart.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <div class="information"><asp:Label ID="lblInformation" runat="server" /></div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('restart')"><asp:Label ID="lblRestart" runat="server" /></a>
    </div>
</asp:Content>
