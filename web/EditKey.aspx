<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ASP.EditKey" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register TagPrefix="uc" TagName="EditKey" Src="~/controls/lpwaseditkey.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript" src="js/manage.js"></script>
<h1><asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_keylist.png" /> <asp:Label ID="lblHeader" runat="server" /></h1>
<p><asp:Label ID="lblInformation" runat="server" /></p>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<uc:EditKey ID="ekcObject" runat="server" />
<div id="divRequests" runat="server">
  <h2><asp:Label ID="LabelStatusRequests" runat="server" /></h2>
  <asp:GridView ID="gvRequests" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
    OnPageIndexChanging="gvRequests_PageIndexChanging" OnSorting="gvRequests_Sorting" />
</div>
<div id="divCheckDeactivate" runat="server">
  <h2><asp:Label ID="LabelStatusCD" runat="server" /></h2>
  <asp:GridView ID="gvCheckDeactivate" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
    OnPageIndexChanging="gvCheckDeactivate_PageIndexChanging" OnSorting="gvCheckDeactivate_Sorting" />
</div>
<div id="divLicenses" runat="server">
  <h2><asp:Label ID="lblStatusLicences" runat="server" /></h2>
  <asp:GridView ID="gvLicenses" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
    OnPageIndexChanging="gvLicenses_PageIndexChanging" OnSorting="gvLicenses_Sorting" />
</div>
<asp:HiddenField ID="hfPageCount" runat="server" />
<asp:HiddenField ID="hfIdWASActivation" runat="server" />
</asp:Content>
