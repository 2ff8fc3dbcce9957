<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ManageActivations" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript" src="js/manage.js"></script>
<h1><asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/manage.png" /> <asp:Label ID="lblHeader" runat="server" /></h1>
<asp:Label ID="lblError" runat="server" CssClass="error" />
<div id="divSearchFields" runat="server" class="search">
  <h2><asp:Label ID="lblSearchCreteriaHead" runat="server" /></h2>
  <table>
    <tr>
      <td><asp:Label ID="lblProjectname" runat="server" /></td>
      <td><asp:DropDownList ID="ddlProjects" runat="server" /></td>
      <td><asp:Label ID="lblEntrykey" runat="server" /></td>
      <td><asp:TextBox ID="tbEntrykey" runat="server" /></td>
    </tr>
    <tr>
      <td><asp:Label ID="lblCustomername" runat="server" /></td>
      <td><asp:TextBox ID="tbCustomername" runat="server" />
        <asp:Image ID="imgSearchCustomer" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" AlternateText="lookup"
          onclick="mgLookup(ManageActivations, 'customer', 'hfCustomerResult', 'tbCustomername')" style="cursor:pointer" /></td>
      <td><asp:Label ID="lblReseller" runat="server" /></td>
      <td><asp:TextBox ID="tbReseller" runat="server" />
        <asp:Image ID="imgSearchReseller" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" AlternateText="lookup"
          onclick="mgLookup(ManageActivations, 'reseller', 'hfResellerResult', 'tbReseller')" style="cursor:pointer" /></td>
    </tr>
    <tr>
      <td><asp:Label ID="lblStartDate" runat="server" /></td>
      <td><asp:TextBox ID="tbStartDate" runat="server" />
        <ajaxToolkit:CalendarExtender ID="calStartDate" runat="server" TargetControlID="tbStartDate" /></td>
      <td><asp:Label ID="lblEndDate" runat="server" /></td>
      <td><asp:TextBox ID="tbEndDate" runat="server" />
        <ajaxToolkit:CalendarExtender ID="calEndDate" runat="server" TargetControlID="tbEndDate" /></td>
    </tr>
    <tr>
      <td><asp:Label ID="lblSearchField" runat="server" /></td>
      <td><asp:DropDownList ID="ddlSearchField" runat="server" onchange="mgSearchField(this)" /></td>
      <td><asp:Label ID="lblSearchCreteria" runat="server" /></td>
      <td><asp:DropDownList ID="ddlSearchCondition" runat="server" /></td>
    </tr>
    <tr>
      <td><asp:Label ID="lblSearchValue" runat="server" /></td>
      <td colspan="3">
        <asp:TextBox ID="tbSearchvalue" runat="server" />
        <asp:DropDownList ID="ddlSearchvalue" runat="server" style="display:none" onchange="mgSearchValue(this)" />
        <asp:TextBox ID="tbCalendarvalue" runat="server" style="display:none" />
        <ajaxToolkit:CalendarExtender ID="defaultCalendarExtender" runat="server" TargetControlID="tbCalendarvalue" />
        <asp:CheckBox ID="chkSearchvalue" runat="server" style="display:none" />
      </td>
    </tr>
    <tr>
      <td colspan="4"><asp:RadioButtonList ID="rblKeys" runat="server" RepeatDirection="Horizontal">
        <asp:ListItem Value="0" /><asp:ListItem Value="1" />
      </asp:RadioButtonList></td>
    </tr>
  </table>
  <div class="buttons">
    <a href="#" onclick="return mgAction('search')"><asp:Label ID="lblSearch" runat="server" /></a>
    <a href="#" onclick="return mgAction('export')"><asp:Label ID="lblGenExport" runat="server" /></a>
    <a href="#" onclick="return mgAction('report')"><asp:Label ID="lblGenerateReport" runat="server" /></a>
  </div>
</div>
<h2><asp:Label ID="lblGridHeader" runat="server" /></h2>
<asp:CheckBox ID="chkPreView" runat="server" onclick="mgPreView(this)" />
<asp:GridView ID="gvActivations" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
  OnPageIndexChanging="gvActivations_PageIndexChanging" OnSorting="gvActivations_Sorting" />
<asp:GridView ID="gvRequests" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
  OnPageIndexChanging="gvRequests_PageIndexChanging" OnSorting="gvRequests_Sorting" />
<asp:HiddenField ID="tbSearchType" runat="server" />
<asp:HiddenField ID="hfShowGrid" runat="server" />
<asp:HiddenField ID="hfCurrentViewAndModifyName" runat="server" />
<asp:HiddenField ID="hfViewAndModify" runat="server" />
<asp:HiddenField ID="hfSearchValue" runat="server" />
<asp:HiddenField ID="hfCustomerResult" runat="server" />
<asp:HiddenField ID="hfResellerResult" runat="server" />
<script type="text/javascript">mgSearchField(asField('ddlSearchField'));</script>
</asp:Content>
