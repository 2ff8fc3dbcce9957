<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="CompanyInformationView" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_information.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <div class="SubHeader"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <div class="information"><asp:Label ID="lblInformation" runat="server" /></div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:Label ID="lblInfo" runat="server" CssClass="info" />
    <asp:Label ID="lblBasicHosting" runat="server" CssClass="info" />
    <div class="Section Form">
        <div class="row"><asp:Label ID="lblCompanyName" runat="server" AssociatedControlID="tbCompanyName" /><asp:TextBox ID="tbCompanyName" runat="server" onkeypress="return btnActionOnEnter(event, 'save')" /></div>
        <div class="row"><asp:Label ID="lblTimezone" runat="server" AssociatedControlID="ddlTimezone" /><asp:DropDownList ID="ddlTimezone" runat="server" /></div>
        <div class="row">
            <asp:Label ID="lblLogo" runat="server" />
            <div id="divUplLogo" runat="server">
                <input type="file" id="uploadLogo" runat="server" />
                <asp:ImageButton ID="imgbtnUpload" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_upload.png" OnClick="imgbtnUpload_Click" />
            </div>
            <div id="divImgLogo" runat="server">
                <asp:Image ID="imgCompanyLogo" runat="server" AlternateText="" />
                <asp:ImageButton ID="imgbtnDelete" runat="server" ImageUrl="pagecontent/img/grid_column/garbage.png" OnClick="imgbtnDelete_Click" />
            </div>
        </div>
    </div>
    <div id="divHosting" runat="server" class="Section Form">
        <div class="row"><asp:Label ID="lblHostingPackage" runat="server" AssociatedControlID="ddlHostingPackage" /><asp:DropDownList ID="ddlHostingPackage" runat="server" />
            <asp:Label ID="lblHostingInfo" runat="server" />
            <asp:HyperLink ID="hlHostingInfo" runat="server" Target="_blank"><asp:Image ID="imgHostingInfo" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_information.png" /></asp:HyperLink></div>
        <div class="row"><asp:Label ID="lblHostingID" runat="server" /><asp:TextBox ID="tbHostingID" runat="server" /><asp:Label ID="lblHostingIDTxt" runat="server" /></div>
        <div class="row"><asp:Label ID="lblHostingValidFrom" runat="server" /><asp:TextBox ID="tbHostingValidFrom" runat="server" /><asp:Label ID="lblHostingValidFromTxt" runat="server" />
            <ajaxToolkit:CalendarExtender ID="ceHostingValidFrom" runat="server" TargetControlID="tbHostingValidFrom" /></div>
        <div class="row"><asp:Label ID="lblHostingValidTo" runat="server" /><asp:TextBox ID="tbHostingValidTo" runat="server" /><asp:Label ID="lblHostingValidToTxt" runat="server" />
            <ajaxToolkit:CalendarExtender ID="ceHostingValidTo" runat="server" TargetControlID="tbHostingValidTo" /></div>
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
    <div class="SectionHead"><asp:Label ID="lblSubHeaderWin" runat="server" /></div>
    <div class="Section Form">
        <div class="row"><asp:Label ID="lblActivationStateWin" runat="server" /><asp:Label ID="lblActivationStateTxtWin" runat="server" /></div>
        <div id="divExpiresWin" runat="server" class="row"><asp:Label ID="lblExpiresWin" runat="server" /><asp:Label ID="lblExpiresTxtWin" runat="server" /></div>
        <asp:Label ID="lblErrorWin" runat="server" CssClass="error" />
    </div>
    <div class="SectionHead"><asp:Label ID="lblSubHeaderMac" runat="server" /></div>
    <div class="Section Form">
        <div class="row"><asp:Label ID="lblActivationStateMac" runat="server" /><asp:Label ID="lblActivationStateTxtMac" runat="server" /></div>
        <div id="divExpiresMac" runat="server" class="row"><asp:Label ID="lblExpiresMac" runat="server" /><asp:Label ID="lblExpiresTxtMac" runat="server" /></div>
        <asp:Label ID="lblErrorMac" runat="server" CssClass="error" />
    </div>
    <div class="SectionHead"><asp:Label ID="lblSubHeaderApplyKey" runat="server" /></div>
    <div class="Section Form">
        <div class="row">
            <asp:Label ID="lblApplyKey" runat="server" AssociatedControlID="tbApplyKey" />
            <asp:TextBox ID="tbApplyKey" runat="server" onkeypress="if (event.keyCode == 13) { asField('imgbtnApplyKey').click(); return false; }" />
            <asp:ImageButton ID="imgbtnApplyKey" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/keyicon.png" OnClick="imgbtnApplyKey_Click" />
        </div>
        <asp:Label ID="lblApplyKeyResult" runat="server" CssClass="error" />
    </div>
</asp:Content>
