<%@ Page Language="C#" AutoEventWireup="true" Inherits="ChkLic" %>
<!DOCTYPE html>
<html>
<head><title>ChkLic</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
