<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="Reports" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/reports.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <table id="tblReports" runat="server" class="Section"></table>
    <div class="Links">
        <asp:Label ID="Label2Help" runat="server" />
        <asp:HyperLink ID="HyperLink2Help" runat="server" Target="_blank" />
    </div>
</asp:Content>
