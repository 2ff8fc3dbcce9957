<%@ Control Language="C#" AutoEventWireup="true" Inherits="MultipleSelection" %>
<div id="divMultiSel" runat="server" class="MultiSel"></div>
