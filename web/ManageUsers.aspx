<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ManageUsers" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<asp:Label ID="lblError" runat="server" CssClass="error" />
<div class="buttons">
  <asp:Button ID="btnNewUser" runat="server" Text="+" UseSubmitBehavior="false" OnClientClick="location.href=this.nextSibling.href;return false;" /><asp:HyperLink ID="hlNewUser" runat="server" />
</div>
<asp:GridView ID="gvManageUsers" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
  OnPageIndexChanging="GridViewManageUsers_PageIndexChanging" OnSorting="GridViewManageUsers_Sorting" />
</asp:Content>
