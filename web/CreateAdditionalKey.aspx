<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="CreateAdditionalKey" EnableEventValidation="false" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript" src="js/create.js"></script>
    <div class="PageHeader"><asp:Label ID="lblHeader" runat="server" /></div>
    <div class="SubHeader"><asp:Label ID="lblSubHeader" runat="server" /></div>
    <asp:Label ID="lblInformation" runat="server" CssClass="information" />
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:Label ID="lblInfo" runat="server" CssClass="info" />
    <asp:HiddenField ID="hfCustomerResult" runat="server" />
    <asp:HiddenField ID="hfResellerResult" runat="server" />
    <asp:HiddenField ID="hfOverwriteTemplate" runat="server" />
    <asp:HiddenField ID="hfDeleteTemplate" runat="server" />
    <div class="Section Form">
        <div class="row">
            <asp:DropDownList ID="ddlKeyDefinitions" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlKeyDefinitions_SelectedIndexChanged" />
            <asp:ImageButton ID="imgbtnDeleteTemplate" runat="server" ImageUrl="pagecontent/img/grid_column/delete.png" OnClick="imgbtnDeleteTemplate_Click"
                OnClientClick="return confirm(asField('hfDeleteTemplate').value);" />
            <a href="#" class="link" onclick="crShow('divET', true); return akShowVisibility(true);"><asp:Label ID="lblEditTemplate" runat="server" /></a>
        </div>
        <div id="divET" runat="server" class="Section" style="display: none;">
            <div class="row"><asp:Label ID="lblVisibility" runat="server" /></div>
            <div class="row"><asp:TextBox ID="tbTemplateName" runat="server" /></div>
            <div class="row"><asp:TextBox ID="tbDescription" runat="server" /></div>
            <a href="#" class="Button" onclick="return akSaveTemplate()"><asp:Label ID="lblSaveTemplate" runat="server" /></a>
            <a href="#" class="Button" onclick="crShow('divET', false); return akShowVisibility(false);"><asp:Label ID="lblCancelTemplate" runat="server" /></a>
        </div>
        <div id="divProjectname" runat="server" class="row">
            <asp:Label ID="lblProjectname" runat="server" AssociatedControlID="ddlProjects" />
            <asp:DropDownList ID="ddlProjects" runat="server" onchange="akProjectChanged()" />
            <span class="akVisible"><asp:CheckBox ID="chkProjectsVisible" runat="server" /></span>
        </div>
        <div id="divModuleId" runat="server" class="row">
            <asp:Label ID="lblModuleID" runat="server" AssociatedControlID="ddlModules" />
            <asp:DropDownList ID="ddlModules" runat="server" onchange="akModuleChanged()" />
            <span class="akVisible"><asp:CheckBox ID="chkModulesVisible" runat="server" /></span>
        </div>
        <div id="divInstCode" runat="server" class="row">
            <asp:Label ID="lblInstCode" runat="server" AssociatedControlID="tbInstCode" />
            <asp:DropDownList ID="ddlInstCodeType" runat="server" onchange="akInstCodeTypeChanged()" />
            <asp:TextBox ID="tbInstCode" runat="server" MaxLength="8" />
            <span class="akVisible"><asp:CheckBox ID="chkInstCodeVisible" runat="server" /></span>
        </div>
        <div id="divAdditionalLicences" runat="server" class="row">
            <asp:Label ID="lblAdditionalLicences" runat="server" AssociatedControlID="tbAdditionalLicences" />
            <asp:TextBox ID="tbAdditionalLicences" runat="server" />
            <asp:CheckBox ID="chkAdditionalLicencesFixed" runat="server" />
            <span class="akVisible"><asp:CheckBox ID="chkAdditionalLicencesVisible" runat="server" /></span>
        </div>
        <div id="divYesNo" runat="server" class="row">
            <asp:Label ID="lblYesNo" runat="server" AssociatedControlID="ddlYesNo" />
            <asp:DropDownList ID="ddlYesNo" runat="server" />
            <span class="akVisible"><asp:CheckBox ID="chkYesNoVisible" runat="server" /></span>
        </div>
        <div class="row">
            <asp:Label ID="lblAdditionalDays" runat="server" AssociatedControlID="tbAdditionalDays" />
            <asp:TextBox ID="tbAdditionalDays" runat="server" />
            <asp:CheckBox ID="chkAdditionalDaysFixed" runat="server" />
            <span class="akVisible"><asp:CheckBox ID="chkAdditionalDaysVisible" runat="server" /></span>
        </div>
        <div id="divEndOfEvaluation" runat="server" class="row">
            <asp:Label ID="lblEndOfEvaluation" runat="server" AssociatedControlID="tbEndOfEvaluation" />
            <asp:TextBox ID="tbEndOfEvaluation" runat="server" />
            <ajaxToolkit:CalendarExtender ID="calEndOfEvaluation" runat="server" TargetControlID="tbEndOfEvaluation" />
            <span class="akVisible"><asp:CheckBox ID="chkEndOfEvaluationVisible" runat="server" /></span>
        </div>
        <div id="divOnlineValidationRequired" runat="server" class="row">
            <asp:CheckBox ID="chkOnlineValidationRequired" runat="server" />
            <span class="akVisible"><asp:CheckBox ID="chkOnlineValidationRequiredVisible" runat="server" /></span>
        </div>
        <div class="row">
            <asp:Label ID="lblNumberOfSNs" runat="server" AssociatedControlID="ddlNumberOfKeys" />
            <asp:DropDownList ID="ddlNumberOfKeys" runat="server" />
        </div>
    </div>
    <div class="SectionHead"><asp:Label ID="lblExpertSettings" runat="server" /></div>
    <div class="Section Form">
        <div id="divDemoversion" runat="server" class="row">
            <asp:Label ID="lblDemoversion" runat="server" AssociatedControlID="ddlDemoversion" />
            <asp:DropDownList ID="ddlDemoversion" runat="server" />
            <span class="akVisible"><asp:CheckBox ID="chkDemoversionVisible" runat="server" /></span>
        </div>
        <div id="divActivationState" runat="server" class="row">
            <asp:Label ID="lblActivationState" runat="server" AssociatedControlID="ddlActivationState" />
            <asp:DropDownList ID="ddlActivationState" runat="server" />
            <span class="akVisible"><asp:CheckBox ID="chkActivationStateVisible" runat="server" /></span>
        </div>
        <div id="divUnlimitedInstallations" runat="server" class="row">
            <asp:CheckBox ID="chkUnlimitedInstallations" runat="server" />
            <span class="akVisible"><asp:CheckBox ID="chkUnlimitedInstallationsVisible" runat="server" /></span>
        </div>
        <div id="divSerialnumber" runat="server" class="row">
            <asp:CheckBox ID="chkSerialnumber" runat="server" />
            <span class="akVisible"><asp:CheckBox ID="chkSerialnumberVisible" runat="server" /></span>
        </div>
    </div>
    <div class="SectionHead"><asp:Label ID="lblActivationHeader" runat="server" /></div>
    <div class="Section Form">
        <div class="row"><asp:CheckBox ID="chkIsLocked" runat="server" /></div>
        <div class="row">
            <asp:Label ID="lblMaxTries" runat="server" AssociatedControlID="tbMaxTries" />
            <asp:TextBox ID="tbMaxTries" runat="server" />
        </div>
        <div class="row">
            <asp:Label ID="lblCheckLicenceDays" runat="server" AssociatedControlID="tbCheckLicenceDays" />
            <asp:TextBox ID="tbCheckLicenceDays" runat="server" />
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
            <img src="pagecontent/img/magnifying_glass_small.png" alt="" class="link" onclick="crLookup(CreateAdditionalKey, 'customer', 'hfCustomerResult', 'tbCustomer')" />
            <img src="pagecontent/img/grid_column/delete.png" alt="" class="link" onclick="crClear('hfCustomerResult', 'tbCustomer')" />
        </div>
        <div class="row">
            <asp:Label ID="lblReseller" runat="server" AssociatedControlID="tbReseller" />
            <asp:TextBox ID="tbReseller" runat="server" ReadOnly="true" />
            <img src="pagecontent/img/magnifying_glass_small.png" alt="" class="link" onclick="crLookup(CreateAdditionalKey, 'reseller', 'hfResellerResult', 'tbReseller')" />
            <img src="pagecontent/img/grid_column/delete.png" alt="" class="link" onclick="crClear('hfResellerResult', 'tbReseller')" />
        </div>
        <div class="row">
            <asp:Label ID="lblNotice" runat="server" AssociatedControlID="tbNotice" />
            <asp:TextBox ID="tbNotice" runat="server" TextMode="MultiLine" />
        </div>
        <div class="row"><asp:CheckBox ID="chkKeyDetails" runat="server" /></div>
    </div>
    <div id="divCreatedKey" runat="server" class="Section">
        <div class="SectionHead"><asp:Label ID="lblCreatedKey" runat="server" /></div>
        <asp:Label ID="lblKeys" runat="server" CssClass="Keys" />
        <asp:HyperLink ID="hlKeyFile" runat="server" />
    </div>
    <div class="Buttons">
        <label class="Button"><input type="button" id="btnSave" runat="server" style="display: none;" onclick="crGenerate('save')" /><asp:Label ID="lblSave" runat="server" /></label>
        <a href="#" class="Button" onclick="return crGenerate('createList')"><asp:Label ID="lblCreateList" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
        <asp:Label ID="lblGenerating" runat="server" CssClass="info" style="display: none;" />
    </div>
    <script type="text/javascript">
        // Template editing (administrators): the "visible" boxes beside the fields.
        function akShowVisibility(show) {
            var boxes = document.querySelectorAll("span.akVisible");
            for (var i = 0; i < boxes.length; i++) boxes[i].style.display = show ? "inline" : "none";
            return false;
        }
        akShowVisibility(false);
    </script>
</asp:Content>
