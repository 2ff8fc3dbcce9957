<%@ Control Language="C#" AutoEventWireup="true" Inherits="DropDownMultiBox" %>
<div id="ddmbContainer" runat="server" class="ddmb"></div>
<asp:HiddenField ID="ddmbHF" runat="server" />
