<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="Start" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/pseudo.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <asp:Label ID="lblInformation" runat="server" CssClass="information" />
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <asp:Label ID="lblInfo" runat="server" CssClass="info" />
    <div id="divActCustHead" runat="server" class="SectionHead"><asp:Label ID="lblSearchOptions" runat="server" /></div>
    <div id="divActCust" runat="server" class="Section">
        <asp:TextBox ID="tbSearchValue" runat="server" onkeypress="return btnActionOnEnter(event, 'search')" />
        <a href="#" class="Button" onclick="return btnAction('search')"><asp:Label ID="lblSearch" runat="server" /></a>
        <asp:CheckBox ID="chkContains" runat="server" />
        <asp:Label ID="lblNoResult" runat="server" CssClass="info" />
    </div>
    <div id="divQuickLinksHead" runat="server" class="SectionHead"><asp:Label ID="lblQuickLinksHead" runat="server" /></div>
    <div id="divQuickLinks" runat="server" class="Section QuickLinks">
        <asp:HyperLink ID="hlCreateSN" runat="server" NavigateUrl="CreateSerialnumber.aspx" />
        <asp:HyperLink ID="hlAddActivationRequest" runat="server" NavigateUrl="AddActivationRequest.aspx" />
        <asp:HyperLink ID="hlManageAddresses" runat="server" NavigateUrl="ManageCustomers.aspx?Mode=1" />
        <asp:HyperLink ID="hlActivationRequests" runat="server" NavigateUrl="ManageActivations.aspx?showgrid=requests" />
        <asp:HyperLink ID="hlKeyList" runat="server" NavigateUrl="ManageActivations.aspx?showgrid=activations" />
        <asp:Label ID="lblBasicHosting" runat="server" CssClass="info" />
    </div>
    <div id="divCustomersHead" runat="server" class="SectionHead"><asp:Label ID="lblCustomerHeader" runat="server" /></div>
    <div id="divCustomers" runat="server" class="Section">
        <asp:GridView ID="gvCustomers" runat="server" CssClass="BasicGrid" OnPageIndexChanging="gvCustomers_PageIndexChanging" OnSorting="gvCustomers_Sorting" />
    </div>
    <div id="divResellerHead" runat="server" class="SectionHead"><asp:Label ID="lblResellerHeader" runat="server" /></div>
    <div id="divReseller" runat="server" class="Section">
        <asp:GridView ID="gvReseller" runat="server" CssClass="BasicGrid" OnPageIndexChanging="gvReseller_PageIndexChanging" OnSorting="gvReseller_Sorting" />
    </div>
    <div id="divActivationsHead" runat="server" class="SectionHead"><asp:Label ID="lblActivationHeader" runat="server" /></div>
    <div id="divActivations" runat="server" class="Section">
        <asp:GridView ID="gvActivations" runat="server" CssClass="BasicGrid" OnPageIndexChanging="gvActivations_PageIndexChanging" OnSorting="gvActivations_Sorting" />
    </div>
    <div id="divLicenseFilesHead" runat="server" class="SectionHead"><asp:Label ID="lblLicenseFilesHeader" runat="server" /></div>
    <div id="divLicenseFiles" runat="server" class="Section">
        <asp:GridView ID="gvLicenseFiles" runat="server" CssClass="BasicGrid" OnPageIndexChanging="gvLicenseFiles_PageIndexChanging" OnSorting="gvLicenseFiles_Sorting" />
    </div>
    <div id="divRequestsHead" runat="server" class="SectionHead"><asp:Label ID="lblRequestHeader" runat="server" /></div>
    <div id="divRequests" runat="server" class="Section">
        <asp:GridView ID="gvRequests" runat="server" CssClass="BasicGrid" OnPageIndexChanging="gvRequests_PageIndexChanging" OnSorting="gvRequests_Sorting" />
    </div>
</asp:Content>
