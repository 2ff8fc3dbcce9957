<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="Report" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript" src="js/manage.js"></script>
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/reports.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <div id="divSearchFields" runat="server" class="Section">
        <div class="SectionHead"><asp:Label ID="lblSearchCreteriaHead" runat="server" /></div>
        <table>
            <tr>
                <td><asp:Label ID="lblProjectname" runat="server" /></td>
                <td><asp:DropDownList ID="ddlProjects" runat="server" /></td>
                <td><asp:Label ID="lblEntrykey" runat="server" /></td>
                <td><asp:TextBox ID="tbEntrykey" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblCustomername" runat="server" /></td>
                <td><asp:TextBox ID="tbCustomername" runat="server" /></td>
                <td><asp:Label ID="lblReseller" runat="server" /></td>
                <td><asp:TextBox ID="tbReseller" runat="server" /></td>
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
                <td><asp:DropDownList ID="ddlSearchField" runat="server" onchange="if (window.mgSearchField) mgSearchField(this)" /></td>
                <td><asp:Label ID="lblSearchCreteria" runat="server" /></td>
                <td><asp:DropDownList ID="ddlSearchCondition" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblSearchValue" runat="server" /></td>
                <td colspan="3">
                    <asp:TextBox ID="tbSearchvalue" runat="server" />
                    <asp:DropDownList ID="ddlSearchvalue" runat="server" style="display:none" onchange="if (window.mgSearchValue) mgSearchValue(this)" />
                    <asp:TextBox ID="tbCalendarvalue" runat="server" style="display:none" />
                    <ajaxToolkit:CalendarExtender ID="defaultCalendarExtender" runat="server" TargetControlID="tbCalendarvalue" />
                    <asp:CheckBox ID="chkSearchvalue" runat="server" style="display:none" />
                </td>
            </tr>
            <tr>
                <td colspan="4">
                    <asp:RadioButtonList ID="rblKeys" runat="server" RepeatDirection="Horizontal">
                        <asp:ListItem Value="0" /><asp:ListItem Value="1" />
                    </asp:RadioButtonList>
                </td>
            </tr>
        </table>
        <div class="Buttons">
            <a href="#" class="Button" onclick="return btnAction('search')"><asp:Label ID="lblSearch" runat="server" /></a>
            <a href="#" class="Button" onclick="return btnAction('export')"><asp:Label ID="lblGenExport" runat="server" /></a>
            <a href="#" class="Button" onclick="return btnAction('report')"><asp:Label ID="lblGenerateReport" runat="server" /></a>
        </div>
    </div>
    <div class="SectionHead"><asp:Label ID="lblGridHeader" runat="server" /></div>
    <asp:GridView ID="gvReports" runat="server" CssClass="BasicGrid" AutoGenerateColumns="false"
        OnPageIndexChanging="gvReports_PageIndexChanging" OnSorting="gvReports_Sorting" />
    <asp:HiddenField ID="tbSearchType" runat="server" />
    <asp:HiddenField ID="hfReportId" runat="server" />
    <asp:HiddenField ID="tbReportType" runat="server" />
    <script type="text/javascript">if (window.mgSearchField) mgSearchField(asField('ddlSearchField'));</script>
</asp:Content>
