<%@ Page Language="C#" AutoEventWireup="true" Inherits="Notification" %>
<!DOCTYPE html>
<html>
<head>
    <title>Activation Server</title>
    <link rel="stylesheet" type="text/css" href="css/as.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="wrapper lp Notification">
            <div class="PageHeader"><asp:Label ID="lblHead" runat="server" /></div>
            <div class="Section"><asp:Label ID="lblBody" runat="server" /></div>
            <asp:HiddenField ID="hfNotificationId" runat="server" />
            <div class="row">
                <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOk_Click" />
                <asp:Button ID="btnReject" runat="server" Text="Reject" OnClick="btnReject_Click" />
            </div>
        </div>
    </form>
</body>
</html>
