<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ManageUsers" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<asp:Label ID="lblError" runat="server" CssClass="error" />
<div class="buttons">
  <button id="btnNewUser" runat="server" type="button"><asp:HyperLink ID="hlNewUser" runat="server" /></button>
</div>
<asp:GridView ID="gvManageUsers" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
  OnPageIndexChanging="GridViewManageUsers_PageIndexChanging" OnSorting="GridViewManageUsers_Sorting" />
</asp:Content>
