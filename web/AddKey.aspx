<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="AddKey" EnableEventValidation="false" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript" src="js/create.js"></script>
    <div class="PageHeader"><asp:Label ID="lblHeader" runat="server" /></div>
    <div class="SubHeader"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <asp:Label ID="lblInformation" runat="server" CssClass="information" />
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:HiddenField ID="hfCustomerResult" runat="server" />
    <asp:HiddenField ID="hfResellerResult" runat="server" />
    <div class="Section Form">
        <div class="row">
            <asp:Label ID="lblProjectname" runat="server" AssociatedControlID="ddlProjects" />
            <asp:DropDownList ID="ddlProjects" runat="server" onchange="adProjectChanged()" />
        </div>
        <div class="row">
            <asp:Label ID="lblActivation" runat="server" AssociatedControlID="ddlActivation" />
            <asp:DropDownList ID="ddlActivation" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlActivation_SelectedIndexChanged" />
        </div>
        <div id="divModule" runat="server" class="row">
            <asp:Label ID="lblModuleID" runat="server" AssociatedControlID="ddlModules" />
            <asp:DropDownList ID="ddlModules" runat="server" onchange="adModuleChanged()" />
        </div>
        <div class="row">
            <asp:Label ID="lblEntrykey" runat="server" AssociatedControlID="tbEntrykey" />
            <asp:TextBox ID="tbEntrykey" runat="server" />
            <asp:RequiredFieldValidator ID="rfvEntryKey" runat="server" ControlToValidate="tbEntrykey" Display="Dynamic" CssClass="error" EnableClientScript="false" />
        </div>
        <div class="row">
            <asp:Label ID="lblIsLocked" runat="server" AssociatedControlID="chkIsLocked" />
            <asp:CheckBox ID="chkIsLocked" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblMaxTries" runat="server" AssociatedControlID="tbMaxTries" />
            <asp:TextBox ID="tbMaxTries" runat="server" />
            <asp:RegularExpressionValidator ID="revMaxTries" runat="server" ControlToValidate="tbMaxTries" ValidationExpression="\d*" Display="Dynamic" CssClass="error" />
        </div>
        <div class="row">
            <asp:Label ID="lblCheckLicenceDays" runat="server" AssociatedControlID="tbCheckLicenceDays" />
            <asp:TextBox ID="tbCheckLicenceDays" runat="server" />
            <asp:RegularExpressionValidator ID="revCheckLicenceDays" runat="server" ControlToValidate="tbCheckLicenceDays" ValidationExpression="\d*" Display="Dynamic" CssClass="error" />
        </div>
        <div class="row">
            <asp:Label ID="lblExternalGroup" runat="server" AssociatedControlID="tbExternalGroup" />
            <asp:TextBox ID="tbExternalGroup" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblExternalID" runat="server" AssociatedControlID="tbExternalID" />
            <asp:TextBox ID="tbExternalID" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblCustomer" runat="server" AssociatedControlID="tbCustomer" />
            <asp:TextBox ID="tbCustomer" runat="server" ReadOnly="true" />
            <img src="pagecontent/img/magnifying_glass_small.png" alt="" class="link" onclick="crLookup(AddKey, 'customer', 'hfCustomerResult', 'tbCustomer')" />
            <img src="pagecontent/img/grid_column/delete.png" alt="" class="link" onclick="crClear('hfCustomerResult', 'tbCustomer')" />
        </div>
        <div class="row">
            <asp:Label ID="lblReseller" runat="server" AssociatedControlID="tbReseller" />
            <asp:TextBox ID="tbReseller" runat="server" ReadOnly="true" />
            <img src="pagecontent/img/magnifying_glass_small.png" alt="" class="link" onclick="crLookup(AddKey, 'reseller', 'hfResellerResult', 'tbReseller')" />
            <img src="pagecontent/img/grid_column/delete.png" alt="" class="link" onclick="crClear('hfResellerResult', 'tbReseller')" />
        </div>
        <div class="row">
            <asp:Label ID="lblNotice" runat="server" AssociatedControlID="tbNotice" />
            <asp:TextBox ID="tbNotice" runat="server" TextMode="MultiLine" />
        </div>
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('saveAndShow')"><asp:Label ID="lblSaveAndShow" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
</asp:Content>
