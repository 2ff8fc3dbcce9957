<%@ Page Language="C#" MasterPageFile="~/ASMaster.master" AutoEventWireup="true" Inherits="Tools" %>
<%@ MasterType VirtualPath="~/ASMaster.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="PageHeader">
        <asp:Image ID="imgHeader" runat="server" ImageUrl="pagecontent/img/newlayout/submenu_group_icons/tools.png" AlternateText="" />
        <asp:Label ID="lblHeader" runat="server" />
    </div>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
    <table id="tblTools" runat="server" class="Section"></table>
    <asp:HiddenField ID="hfAction" runat="server" />
    <script type="text/javascript">
        // The log file link sends a copy of the log; once its download has started, the server deletes the copy.
        var logLinks = document.querySelectorAll("a[href*='action=logfile']");
        for (var i = 0; i < logLinks.length; i++)
            logLinks[i].addEventListener("click", function () {
                setTimeout(function () { asField("hfAction").value = "cleanup"; document.forms[0].submit(); }, 3000);
            });
    </script>
</asp:Content>
