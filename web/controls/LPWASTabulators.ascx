<%@ Control Language="C#" AutoEventWireup="true" Inherits="MelriRa.LPWASTabulators" %>
<table id="tblTabs" runat="server" class="Tabs" cellpadding="0" cellspacing="0">
    <tr>
        <td class="TabMenu"><ul id="divTabs" runat="server"></ul><div id="asMenu"></div></td>
        <td class="TabUser">
            <asp:Label ID="lblUsername" runat="server" CssClass="UserInfo" />
            <asp:HyperLink ID="hlHelp" runat="server" />
            <asp:LinkButton ID="lbLogout" runat="server" CssClass="HeaderLink" CausesValidation="false" OnClick="Logout_Click" />
        </td>
    </tr>
</table>
<script type="text/javascript">asRenderMenu("asMenu");</script>
