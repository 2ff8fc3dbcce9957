<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelriRa.WebFormLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Activation Server</title>
    <link rel="stylesheet" type="text/css" href="css/as.css" />
    <script type="text/javascript" src="js/as.js"></script>
</head>
<body>
    <form id="Form1" runat="server">
        <div id="divWrapper" runat="server">
            <div id="TRHeader" runat="server"><asp:Label ID="lblHeader" runat="server" /></div>
            <asp:Label ID="lblError" runat="server" CssClass="error" />
            <asp:Label ID="lblInfo" runat="server" CssClass="info" />
            <div id="trUsername" runat="server" class="row">
                <asp:Label ID="lblUsername" runat="server" AssociatedControlID="tbUsername" />
                <asp:TextBox ID="tbUsername" runat="server" />
                <asp:RequiredFieldValidator ID="rfvUsername" runat="server" ControlToValidate="tbUsername" ValidationGroup="login" Display="Dynamic" Text="*" />
            </div>
            <div id="trPass" runat="server" class="row">
                <asp:Label ID="lblPassword" runat="server" AssociatedControlID="tbPassword" />
                <asp:TextBox ID="tbPassword" runat="server" TextMode="Password" />
            </div>
            <div id="trEmail" runat="server" class="row" style="display: none;">
                <asp:Label ID="lblEmail" runat="server" AssociatedControlID="tbEmail" />
                <asp:TextBox ID="tbEmail" runat="server" />
                <asp:RequiredFieldValidator ID="rfvEmail" runat="server" ControlToValidate="tbEmail" ValidationGroup="mail" Display="Dynamic" Text="*" />
                <asp:RegularExpressionValidator ID="revEmail" runat="server" ControlToValidate="tbEmail" ValidationGroup="mail" Display="Dynamic"
                    ValidationExpression="[^@\s]+@[^@\s]+\.[^@\s]+" />
            </div>
            <div id="trInfo" runat="server" class="row" style="display: none;">
                <asp:Label ID="lblInformation" runat="server" />
            </div>
            <div id="trButtons" runat="server" class="row">
                <asp:Button ID="Login" runat="server" ValidationGroup="login" OnClick="Login_Click" />
                <asp:LinkButton ID="lbRequestPassword" runat="server" ValidationGroup="mail" OnClick="lbRequestPassword_Click" style="display: none;" />
            </div>
            <div id="trButtons2" runat="server" class="row">
                <span class="link" onclick="asForgotPassword(true)">
                    <img id="imgForgetPassword" runat="server" src="pagecontent/img/pseudo.png" alt="" />
                    <asp:Label ID="lblForgetPassword" runat="server" />
                </span>
                <span class="link" onclick="asForgotPassword(false)">
                    <img id="imgCancel" runat="server" src="pagecontent/img/pseudo.png" alt="" style="display: none;" />
                    <asp:Label ID="lblCancel" runat="server" style="display: none;" />
                </span>
            </div>
            <asp:TextBox ID="tbInfo" runat="server" style="display: none;" />
            <asp:HiddenField ID="hfOriginURL" runat="server" />
            <asp:Label ID="lblVersion" runat="server" CssClass="Version" />
        </div>
    </form>
    <script type="text/javascript">
        // "Forgot password": the e-mail row and its button instead of user name, password and Login.
        function asForgotPassword(on) {
            var show = function (id, visible) { asField(id).style.display = visible ? "" : "none"; };
            show("trUsername", !on); show("trPass", !on); show("Login", !on);
            show("imgForgetPassword", !on); show("lblForgetPassword", !on);
            show("trEmail", on); show("trInfo", on); show("lbRequestPassword", on);
            show("imgCancel", on); show("lblCancel", on);
        }
        // Logged out (logout link or idle timeout): the page is shown read-only; a fresh login page follows,
        // after a timeout with the page the user was on.
        if (asField("tbInfo").value == "logged out") {
            var origin = asField("hfOriginURL").value;
            window.setTimeout(function () {
                location.replace(origin ? "Login.aspx?timeout=true&originUrl=" + origin : "Login.aspx");
            }, 1500);
        }
    </script>
</body>
</html>
