<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="LicenceInformation" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader"><asp:Label ID="lblHeader" runat="server" /></div>
    <div class="SubHeader"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <div class="information"><asp:Label ID="lblInformation" runat="server" /></div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <div class="Section Form">
        <div class="row">
            <asp:Label ID="lblKey" runat="server" AssociatedControlID="tbKey" />
            <asp:TextBox ID="tbKey" runat="server" />
            <asp:RequiredFieldValidator ID="rfvKey" runat="server" ControlToValidate="tbKey" Display="Dynamic" />
        </div>
        <asp:Label ID="lblReqInfo" runat="server" CssClass="required" />
        <asp:Label ID="lblResult" runat="server" />
    </div>
    <div class="Buttons">
        <asp:Button ID="btnAnalyseKey" runat="server" OnClick="btnAnalyseKey_Click" />
        <asp:Button ID="btnCancel" runat="server" OnClick="btnCancel_Click" CausesValidation="false" />
    </div>
</asp:Content>
