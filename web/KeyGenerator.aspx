<%@ Page Language="C#" AutoEventWireup="true" Inherits="KeyGeneratorForm" %>
<!DOCTYPE html>
<html>
<head><title>KeyGenerator</title></head>
<body><form id="Form1" runat="server"></form></body>
</html>
