<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ASP.TamperDetection" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/pseudo.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <div class="SubHeader"><asp:Label ID="lblTitle" runat="server" /></div>
    <asp:Label ID="lblInformation" runat="server" CssClass="information" />
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <div class="Section Form">
        <div class="row">
            <asp:Label ID="lblProjectname" runat="server" AssociatedControlID="ddlProjects" />
            <asp:DropDownList ID="ddlProjects" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblTamperDetection" runat="server" AssociatedControlID="ddlTamperDetection" />
            <asp:DropDownList ID="ddlTamperDetection" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblInstCode" runat="server" AssociatedControlID="tbInstCode" />
            <asp:TextBox ID="tbInstCode" runat="server" MaxLength="8" />
            <ajaxToolkit:FilteredTextBoxExtender ID="fteInstCode" runat="server" TargetControlID="tbInstCode" FilterType="Custom" ValidChars="0123456789abcdefABCDEF" />
        </div>
        <div class="row">
            <asp:Label ID="lblDays" runat="server" AssociatedControlID="tbDays" />
            <asp:TextBox ID="tbDays" runat="server" />
            <ajaxToolkit:FilteredTextBoxExtender ID="fteDays" runat="server" TargetControlID="tbDays" FilterType="Numbers" />
        </div>
        <div class="row"><asp:CheckBox ID="chkOnlineValidationRequired" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkUnlimitedInstallations" runat="server" /></div>
    </div>
    <div id="divCreatedKey" runat="server" class="Section">
        <div class="SectionHead"><asp:Label ID="lblKeyTitle" runat="server" /></div>
        <asp:Label ID="lblKeys" runat="server" CssClass="Keys" />
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('create')"><asp:Label ID="lblSend" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
</asp:Content>
