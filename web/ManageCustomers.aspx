<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ManageCustomers" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript" src="js/manage.js"></script>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<div class="search">
  <asp:TextBox ID="tbSearch" runat="server" onkeydown="if(event.keyCode==13){return mgAction('search');}" />
  <a href="#" onclick="return mgAction('search')"><asp:Label ID="lblSearch" runat="server" /></a>
  <asp:HyperLink ID="hlNewCustomer" runat="server" />
</div>
<asp:GridView ID="gvManageCustomers" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
  OnPageIndexChanging="gvManageCustomers_PageIndexChanging" OnSorting="gvManageCustomers_Sorting" />
<asp:HiddenField ID="hfMode" runat="server" />
</asp:Content>
