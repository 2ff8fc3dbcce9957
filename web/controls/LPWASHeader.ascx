<%@ Control Language="C#" AutoEventWireup="true" Inherits="MelriRa.LPWASHeader" %>
<div class="header lp">
    <asp:Image ID="imgCompanyLogo" runat="server" Visible="false" AlternateText="" />
    <asp:LinkButton ID="lbLogout" runat="server" CssClass="HeaderLink" CausesValidation="false" OnClick="Logout_Click" Text="Logout" />
</div>
