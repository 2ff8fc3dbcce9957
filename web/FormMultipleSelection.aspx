<%@ Page Language="C#" AutoEventWireup="true" Inherits="FormMultipleSelection" %>
<%@ Register TagPrefix="as" TagName="MultipleSelection" Src="~/controls/MultipleSelection.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Selection</title>
    <link rel="stylesheet" type="text/css" href="css/as.css" />
    <script type="text/javascript" src="js/as.js"></script>
</head>
<body class="Popup">
    <form id="form1" runat="server">
        <asp:TextBox ID="tbToDo" runat="server" style="display: none;" />
        <as:MultipleSelection ID="multiSel" runat="server" />
        <asp:Button ID="btnSelect" runat="server" Text="OK" OnClick="btnSelect_Click" />
    </form>
    <script type="text/javascript">
        // After OK the opener takes the selection.
        asPopupFinished(asField("tbToDo").value);
    </script>
</body>
</html>
