<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="Tools" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/tools.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <table id="tblTools" runat="server" class="Section"></table>
    <asp:HiddenField ID="hfAction" runat="server" />
</asp:Content>
