<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lookup" %>
<%@ Register TagPrefix="as" TagName="DropDownMultiBox" Src="~/controls/DropDownMultiBox.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Lookup</title>
    <link rel="stylesheet" type="text/css" href="css/as.css" />
    <script type="text/javascript" src="js/as.js"></script>
</head>
<body class="Popup">
    <form id="frmLookup" runat="server">
        <asp:TextBox ID="txtStatus" runat="server" style="display: none;" />
        <asp:HiddenField ID="hfType" runat="server" />
        <asp:Label ID="lblError" runat="server" CssClass="error" />
        <table class="Lookup">
            <tr id="trSearch" runat="server">
                <td><asp:Label ID="lblSearchInformation" runat="server" /></td>
                <td>
                    <asp:TextBox ID="tbSearchvalue" runat="server" />
                    <asp:ImageButton ID="imgbtnSearch" runat="server" ImageUrl="pagecontent/img/magnifying_glass_small.png" OnClick="imgbtnSearch_Click" />
                </td>
            </tr>
            <tr id="trProject" runat="server">
                <td><asp:Label ID="lblProject" runat="server" /></td>
                <td><asp:DropDownList ID="ddlProject" runat="server" /></td>
            </tr>
            <tr id="trKeys" runat="server">
                <td></td>
                <td>
                    <asp:RadioButtonList ID="rblKeys" runat="server" RepeatDirection="Horizontal">
                        <asp:ListItem Value="all" />
                        <asp:ListItem Value="unused" />
                    </asp:RadioButtonList>
                </td>
            </tr>
            <tr id="trAdd" runat="server">
                <td colspan="2" class="link" onclick="asShowNew()">
                    <asp:Image ID="imgAdd" runat="server" AlternateText="" />
                    <asp:Label ID="lblNewCustomer" runat="server" />
                </td>
            </tr>
            <tr id="trNew" runat="server" style="display: none;">
                <td colspan="2"><as:DropDownMultiBox ID="ddmbNewFields" runat="server" /></td>
            </tr>
            <tr id="trNewOkCancel" runat="server" style="display: none;">
                <td colspan="2">
                    <asp:LinkButton ID="lbSave" runat="server" OnClick="lbSave_Click" />
                    <asp:LinkButton ID="lbCancel" runat="server" OnClientClick="window.close(); return false;" />
                </td>
            </tr>
            <tr id="trGrid" runat="server">
                <td colspan="2"><asp:GridView ID="gvLookup" runat="server" /></td>
            </tr>
        </table>
    </form>
    <script type="text/javascript">
        // "New": the entry box instead of the list.
        function asShowNew() {
            asField("trNew").style.display = "";
            asField("trNewOkCancel").style.display = "";
            asField("trGrid").style.display = "none";
        }
        // A row was picked or a new entry saved: the opener takes the result.
        asPopupFinished(asField("txtStatus").value);
    </script>
</body>
</html>
