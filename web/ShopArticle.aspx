<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ShopArticlePage" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Import Namespace="MelriRa" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/buy_48.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <div class="SubHeader"><asp:Label ID="lblTitle" runat="server" /></div>
    <div class="information"><asp:Label ID="lblInformation" runat="server" /></div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:Label ID="lblInfo" runat="server" CssClass="info" />
    <div class="Section Form">
        <div class="row"><asp:Label ID="lblShops" runat="server" AssociatedControlID="ddlShops" />
            <asp:DropDownList ID="ddlShops" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlShops_SelectedIndexChanged" /></div>
        <div class="row"><asp:Label ID="lblShowURL" runat="server" /> <asp:Label ID="lblShopURL" runat="server" /></div>
        <div class="row"><asp:Label ID="lblProjectname" runat="server" AssociatedControlID="ddlProjects" />
            <asp:DropDownList ID="ddlProjects" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProjects_SelectedIndexChanged" /></div>
        <div class="row"><asp:Label ID="lblModuleID" runat="server" AssociatedControlID="ddlModules" />
            <asp:DropDownList ID="ddlModules" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlModules_SelectedIndexChanged" /></div>
    </div>
    <div class="SectionHead"><asp:Label ID="lblShopArticles" runat="server" /></div>
    <div class="Section Links">
        <% foreach (ShopArticle sa in ShopArticlesBySelection ?? new ShopArticles()) { %>
            <a href="#" onclick="asField('hfLoadId').value = '<%= sa.getFieldByName("idShopArticle").AsString %>'; document.forms[0].submit(); return false;"><%= HttpUtility.HtmlEncode(sa.getFieldByName("ShopId").AsString) %></a>
        <% } %>
    </div>
    <div class="Section Form">
        <div class="row"><asp:Label ID="lblShopID" runat="server" AssociatedControlID="tbShopID" /><asp:TextBox ID="tbShopID" runat="server" /></div>
        <div class="row"><asp:Label ID="lblDays" runat="server" AssociatedControlID="tbDays" /><asp:TextBox ID="tbDays" runat="server" /></div>
        <div class="row"><asp:Label ID="lblExpiryDate" runat="server" AssociatedControlID="tbExpiryDate" /><asp:TextBox ID="tbExpiryDate" runat="server" />
            <ajaxToolkit:CalendarExtender ID="calEndOfEvaluation" runat="server" TargetControlID="tbExpiryDate" /></div>
        <div class="row"><asp:CheckBox ID="chkNetworkLicense" runat="server" /></div>
        <div class="row"><asp:Label ID="lblSingleUserLicense" runat="server" AssociatedControlID="ddlSingleUserLicense" />
            <asp:DropDownList ID="ddlSingleUserLicense" runat="server" /></div>
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('delete', asField('hfDeleteQuestion').value)"><img id="imgDelete" runat="server" src="pagecontent/img/grid_column/garbage.png" alt="" /><asp:Label ID="lblDelete" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
    <asp:HiddenField ID="hfDeleteQuestion" runat="server" />
    <asp:HiddenField ID="hfId" runat="server" />
    <asp:HiddenField ID="hfLoadId" runat="server" />
</asp:Content>
