<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="AddActivationRequest" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register TagPrefix="as" TagName="DropDownMultiBox" Src="~/controls/DropDownMultiBox.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript" src="js/create.js"></script>
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/pseudo.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <div class="SubHeader"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <asp:Label ID="lblInformation" runat="server" CssClass="information" />
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:Label ID="lblInfo" runat="server" CssClass="info" />
    <asp:HiddenField ID="hfInstCodeInfo" runat="server" />
    <asp:HiddenField ID="hfInstCodeTypeInfo" runat="server" />
    <asp:HiddenField ID="hfInstCodes2Check" runat="server" />
    <asp:HiddenField ID="hfRaiseMaxTries" runat="server" />
    <asp:HiddenField ID="hfRaiseMaxTriesConfirm" runat="server" />
    <asp:HiddenField ID="hfRaiseMaxTriesConfirmResult" runat="server" />
    <asp:HiddenField ID="hfCustomerResult" runat="server" />
    <asp:HiddenField ID="hfResellerResult" runat="server" />
    <div class="Section Form">
        <div id="divProjectname" runat="server" class="row">
            <asp:Label ID="lblProjectname" runat="server" AssociatedControlID="ddlProjects" />
            <asp:DropDownList ID="ddlProjects" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProjects_SelectedIndexChanged" />
        </div>
        <div id="divModuleId" runat="server" class="row">
            <asp:Label ID="lblModuleID" runat="server" AssociatedControlID="ddlModules" />
            <asp:DropDownList ID="ddlModules" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblCustomer" runat="server" AssociatedControlID="tbCustomer" />
            <asp:TextBox ID="tbCustomer" runat="server" ReadOnly="true" />
            <asp:Image ID="imgSearch" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" CssClass="link"
                onclick="crLookup(AddActivationRequest, 'customer', 'hfCustomerResult', 'tbCustomer', function (p) { asField('tbCustomername').value = p[1]; }, asField('tbCustomer').value, asField('ddlProjects').value)" />
            <asp:Image ID="imgClearCustomer" runat="server" ImageUrl="pagecontent/img/grid_column/delete.png" CssClass="link" onclick="crClear('hfCustomerResult', 'tbCustomer')" />
        </div>
        <div id="divEntrykey" runat="server" class="row">
            <asp:Label ID="lblEntrykey" runat="server" AssociatedControlID="tbEntrykey" />
            <asp:TextBox ID="tbEntrykey" runat="server" />
            <asp:Image ID="imgSearchKey" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" CssClass="link" onclick="arKeyLookup()" />
            <asp:RequiredFieldValidator ID="rfvEntrykey" runat="server" ControlToValidate="tbEntrykey" Display="Dynamic" CssClass="error" EnableClientScript="false" />
        </div>
        <div id="divCustomername" runat="server" class="row">
            <asp:Label ID="lblCustomername" runat="server" AssociatedControlID="tbCustomername" />
            <asp:TextBox ID="tbCustomername" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblCallerType" runat="server" AssociatedControlID="ddlCallerType" />
            <asp:DropDownList ID="ddlCallerType" runat="server" />
        </div>
        <div id="divOEM" runat="server" class="row">
            <asp:Label ID="lblOEMname" runat="server" AssociatedControlID="tbOEMname" />
            <asp:TextBox ID="tbOEMname" runat="server" />
        </div>
        <div id="divEmail" runat="server" class="row">
            <asp:Label ID="lblEMail" runat="server" AssociatedControlID="tbEmail" />
            <asp:TextBox ID="tbEmail" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblReseller" runat="server" AssociatedControlID="tbReseller" />
            <asp:TextBox ID="tbReseller" runat="server" ReadOnly="true" />
            <asp:Image ID="imgSearchReseller" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" CssClass="link"
                onclick="crLookup(AddActivationRequest, 'reseller', 'hfResellerResult', 'tbReseller', null, asField('tbReseller').value, asField('ddlProjects').value)" />
            <asp:Image ID="imgClearReseller" runat="server" ImageUrl="pagecontent/img/grid_column/delete.png" CssClass="link" onclick="crClear('hfResellerResult', 'tbReseller')" />
        </div>
        <div class="row">
            <asp:Label ID="lblVersion" runat="server" AssociatedControlID="tbVersion" />
            <asp:TextBox ID="tbVersion" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblNotice" runat="server" AssociatedControlID="tbNotice" />
            <asp:TextBox ID="tbNotice" runat="server" TextMode="MultiLine" />
        </div>
        <div class="row">
            <asp:Label ID="lblCopyProtection" runat="server" AssociatedControlID="chkCopyProtection" />
            <asp:CheckBox ID="chkCopyProtection" runat="server" onclick="crShow('divInstCodes', this.checked)" />
        </div>
        <div id="divInstCodes" class="row">
            <asp:Label ID="lblInstCode" runat="server" />
            <asp:Label ID="lblInstCodeDescription" runat="server" CssClass="information" />
            <asp:Label ID="lblReactivationDescription" runat="server" CssClass="information" />
            <as:DropDownMultiBox ID="ddmbInstCodes_AAR" runat="server" />
        </div>
    </div>
    <div class="Section">
        <asp:Label ID="lblKeyHeader" runat="server" CssClass="SectionHead" />
        <asp:Label ID="lblKeys" runat="server" CssClass="Keys" />
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
    <script type="text/javascript">
        crShow("divInstCodes", asField("chkCopyProtection").checked);
        window.addEventListener("load", arRaiseMaxTries);
    </script>
</asp:Content>
