<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="Import" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript" src="js/manage.js"></script>
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_upload.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <div class="SubHeader"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <div class="information"><asp:Label ID="lblInformation" runat="server" /></div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <div class="Section Form">
        <div class="row">
            <asp:Label ID="LabelProject" runat="server" AssociatedControlID="ddlProjects" />
            <asp:DropDownList ID="ddlProjects" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProjects_SelectedIndexChanged" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidatorProject" runat="server" ControlToValidate="ddlProjects" Display="Dynamic" />
        </div>
        <div class="row">
            <asp:Label ID="LabelImporttype" runat="server" AssociatedControlID="ddlImporttype" />
            <asp:DropDownList ID="ddlImporttype" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlImporttype_SelectedIndexChanged" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidatorImportType" runat="server" ControlToValidate="ddlImporttype" Display="Dynamic" />
        </div>
        <div class="row">
            <input type="file" id="uploadCSV" runat="server" />
            <asp:Label ID="lblSelect" runat="server" CssClass="error" />
        </div>
    </div>
    <div class="SectionHead"><asp:Label ID="lblSameValues" runat="server" /></div>
    <div class="Section Form">
        <div class="row"><asp:Label ID="lblSVModule" runat="server" AssociatedControlID="ddlSVModules" /><asp:DropDownList ID="ddlSVModules" runat="server" /></div>
        <div class="row"><asp:Label ID="lblSVIsLocked" runat="server" AssociatedControlID="ddlSVIsLocked" /><asp:DropDownList ID="ddlSVIsLocked" runat="server" /></div>
        <div class="row">
            <asp:Label ID="lblSVMaxTries" runat="server" AssociatedControlID="tbSVMaxTries" /><asp:TextBox ID="tbSVMaxTries" runat="server" />
            <asp:RegularExpressionValidator ID="revSVMaxTries" runat="server" ControlToValidate="tbSVMaxTries" ValidationExpression="\d{0,4}" Display="Dynamic" />
        </div>
        <div class="row">
            <asp:Label ID="lblSVCheckLicenceDays" runat="server" AssociatedControlID="tbSVCheckLicenceDays" /><asp:TextBox ID="tbSVCheckLicenceDays" runat="server" />
            <asp:RegularExpressionValidator ID="revSVCheckLicenceDays" runat="server" ControlToValidate="tbSVCheckLicenceDays" ValidationExpression="\d{0,4}" Display="Dynamic" />
        </div>
        <div class="row"><asp:Label ID="lblSVExternalGroup" runat="server" AssociatedControlID="tbSVExternalGroup" /><asp:TextBox ID="tbSVExternalGroup" runat="server" /></div>
        <div class="row"><asp:Label ID="lblSVExternalID" runat="server" AssociatedControlID="tbSVExternalID" /><asp:TextBox ID="tbSVExternalID" runat="server" /></div>
        <div class="row"><asp:Label ID="lblSVNotice" runat="server" AssociatedControlID="tbSVNotice" /><asp:TextBox ID="tbSVNotice" runat="server" TextMode="MultiLine" /></div>
        <div class="row">
            <asp:Label ID="lblSVReseller" runat="server" />
            <input type="text" id="tbSVReseller" readonly="readonly" />
            <img src="pagecontent/img/magnifying_glass_small.png" alt="lookup" style="cursor:pointer"
                onclick="if (window.mgLookup) mgLookup(Import, 'reseller', 'hfResellerResult', 'tbSVReseller')" />
            <asp:HiddenField ID="hfResellerResult" runat="server" />
        </div>
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('start')"><asp:Label ID="lblStart" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
    <div id="divSum" runat="server" class="Section">
        <div class="SectionHead"><asp:Label ID="lblSummaryHead" runat="server" /></div>
        <p id="pSumLine" runat="server"><asp:Label ID="lblSummary" runat="server" /></p>
        <asp:HyperLink ID="hlErrors" runat="server" Visible="false" />
    </div>
</asp:Content>
