<%@ Page Language="C#" AutoEventWireup="true" Inherits="Reconnect" %>
<!DOCTYPE html>
<html>
<head><title>Reconnect</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
