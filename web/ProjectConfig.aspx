<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="ProjectConfig" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/newicon_tool.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <div class="SubHeader"><asp:Label ID="lblTitle" runat="server" /></div>
    <div class="information"><asp:Label ID="lblInformation" runat="server" /></div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:Label ID="lblInfo" runat="server" CssClass="info" />
    <div class="Section Form">
        <div class="row"><asp:Label ID="lblSelectProject" runat="server" AssociatedControlID="ddlProjects" />
            <asp:DropDownList ID="ddlProjects" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProjects_SelectedIndexChanged" /></div>
        <div class="row"><asp:Label ID="lblProjectId" runat="server" /><asp:Label ID="lblProjectIdText" runat="server" /></div>
        <div class="row"><asp:Label ID="lblProjectname" runat="server" AssociatedControlID="tbProjectname" /><asp:TextBox ID="tbProjectname" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkCheckActivationKeys" runat="server" /> <asp:CheckBox ID="chkStoreKey" runat="server" /></div>
        <div class="row"><asp:Label ID="lblNoOfAllowedKeyOccur" runat="server" AssociatedControlID="tbNoOfAllowedKeyOccur" /><asp:TextBox ID="tbNoOfAllowedKeyOccur" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkCheckEntries" runat="server" /> <asp:CheckBox ID="chkEntryRequired" runat="server" /></div>
        <div class="row"><asp:Label ID="lblNoOfAllowedEntryOccur" runat="server" AssociatedControlID="tbNoOfAllowedEntryOccur" /><asp:TextBox ID="tbNoOfAllowedEntryOccur" runat="server" /></div>
        <div class="row">
            <asp:Label ID="lblInstCodeTypeAll" runat="server" />
            <select id="selInstCodeTypeAll" size="6" ondblclick="pcMove('selInstCodeTypeAll', 'selInstCodeTypeSet', 'hfInstCodeTypes')">
                <asp:Repeater ID="rpInstCodeTypeAll" runat="server"><ItemTemplate><option value="<%# Eval("Id") %>"><%# Eval("Description") %></option></ItemTemplate></asp:Repeater>
            </select>
            <asp:Label ID="lblInstCodeTypeSet" runat="server" />
            <select id="selInstCodeTypeSet" size="6" ondblclick="pcMove('selInstCodeTypeSet', 'selInstCodeTypeAll', 'hfInstCodeTypes')">
                <asp:Repeater ID="rpInstCodeTypeSet" runat="server"><ItemTemplate><option value="<%# Eval("Id") %>"><%# Eval("Description") %></option></ItemTemplate></asp:Repeater>
            </select>
            <asp:DropDownList ID="ddlInstCodeTypeSet" runat="server" style="display:none" />
        </div>
        <div class="row"><asp:CheckBox ID="chkAllowReactivation" runat="server" /></div>
        <div class="row"><asp:Label ID="lblMinIdenticalInstcodes" runat="server" AssociatedControlID="tbMinIdenticalInstcodes" /><asp:TextBox ID="tbMinIdenticalInstcodes" runat="server" /></div>
        <div class="row">
            <asp:Label ID="lblCheckInstCodeTypeAll" runat="server" />
            <select id="selCheckInstCodeTypeAll" size="6" ondblclick="pcMove('selCheckInstCodeTypeAll', 'selCheckInstCodeTypeSet', 'hfCheckInstCodeTypes')">
                <asp:Repeater ID="rpCheckInstCodeTypeAll" runat="server"><ItemTemplate><option value="<%# Eval("Id") %>"><%# Eval("Description") %></option></ItemTemplate></asp:Repeater>
            </select>
            <asp:Label ID="lblCheckInstCodeTypeSet" runat="server" />
            <select id="selCheckInstCodeTypeSet" size="6" ondblclick="pcMove('selCheckInstCodeTypeSet', 'selCheckInstCodeTypeAll', 'hfCheckInstCodeTypes')">
                <asp:Repeater ID="rpCheckInstCodeTypeSet" runat="server"><ItemTemplate><option value="<%# Eval("Id") %>"><%# Eval("Description") %></option></ItemTemplate></asp:Repeater>
            </select>
            <asp:DropDownList ID="ddlCheckInstCodeTypeSet" runat="server" style="display:none" />
        </div>
        <div class="row"><asp:Label ID="lblCheckLicenceDays" runat="server" AssociatedControlID="tbCheckLicenceDays" /><asp:TextBox ID="tbCheckLicenceDays" runat="server" /></div>
        <div class="row"><asp:Label ID="lblCustomerInfoMapping" runat="server" AssociatedControlID="ddlCustomerInfoMapping" /><asp:DropDownList ID="ddlCustomerInfoMapping" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkMultipleLVS" runat="server" /></div>
        <div class="row"><asp:Label ID="lblNumberOfKeysToDisplay" runat="server" AssociatedControlID="tbNumberOfKeysToDisplay" /><asp:TextBox ID="tbNumberOfKeysToDisplay" runat="server" /></div>
        <div class="row"><asp:Label ID="lblLVSDefaultName" runat="server" AssociatedControlID="tbLVSDefaultName" /><asp:TextBox ID="tbLVSDefaultName" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkLVSOverwriteServerChanges" runat="server" /></div>
        <div class="row"><asp:Label ID="lblGeneratorPath" runat="server" AssociatedControlID="tbGeneratorPath" /><asp:TextBox ID="tbGeneratorPath" runat="server" /></div>
        <div class="row"><asp:Label ID="lblGeneratorApp" runat="server" AssociatedControlID="tbGeneratorApp" /><asp:TextBox ID="tbGeneratorApp" runat="server" /></div>
        <div class="row"><asp:Label ID="lblGeneratorConfig" runat="server" AssociatedControlID="tbGeneratorConfig" /><asp:TextBox ID="tbGeneratorConfig" runat="server" /></div>
        <div class="row"><asp:Label ID="lblTicketValidMinutes" runat="server" AssociatedControlID="tbTicketValidMinutes" /><asp:TextBox ID="tbTicketValidMinutes" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkIgnoreLocalInstCodes" runat="server" /></div>
        <div class="row"><asp:Label ID="lblNoOfErrsToActivateAbuse" runat="server" AssociatedControlID="tbNoOfErrsToActivateAbuse" /><asp:TextBox ID="tbNoOfErrsToActivateAbuse" runat="server" /></div>
    </div>
    <div id="divMAC" runat="server" class="Section Form">
        <div class="SectionHead"><asp:Label ID="lblMacSettings" runat="server" /></div>
        <div class="row"><asp:CheckBox ID="chkInitSystemIDRequired" runat="server" /> <asp:CheckBox ID="chkCheckInits" runat="server" /></div>
        <div class="row"><asp:Label ID="lblProjectPassword" runat="server" AssociatedControlID="tbProjectPassword" /><asp:TextBox ID="tbProjectPassword" runat="server" TextMode="Password" /></div>
    </div>
    <div class="Buttons">
        <a href="#" class="Button" onclick="return btnAction('save')"><asp:Label ID="lblSave" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('delete', asField('hfDeleteQuestion').value)"><asp:Label ID="lblDelete" runat="server" /></a>
        <a href="#" class="Button" onclick="return btnAction('cancel')"><asp:Label ID="lblCancel" runat="server" /></a>
    </div>
    <asp:HiddenField ID="hfInstCodeTypes" runat="server" />
    <asp:HiddenField ID="hfCheckInstCodeTypes" runat="server" />
    <asp:HiddenField ID="hfTmp" runat="server" />
    <asp:HiddenField ID="hfDeleteQuestion" runat="server" />
    <script type="text/javascript">
        // Double click moves an inst code type between the "all" and the "set" list; the hidden field holds
        // the ids of the set list as "1;4;", which the server reads on save.
        function pcMove(from, to, hidden) {
            var f = document.getElementById(from), t = document.getElementById(to);
            if (f.selectedIndex < 0) return;
            t.appendChild(f.options[f.selectedIndex]);
            var set = document.getElementById(from.indexOf("Set") > 0 ? from : to), ids = "";
            for (var i = 0; i < set.options.length; i++) ids += set.options[i].value + ";";
            asField(hidden).value = ids;
        }
        var pcPwd = asField("tbProjectPassword");
        if (pcPwd && pcPwd.value == "") pcPwd.value = asField("hfTmp").value;
    </script>
</asp:Content>
