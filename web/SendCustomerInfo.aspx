<%@ Page Language="C#" AutoEventWireup="true" Inherits="SendCustomerInfo" %>
<!DOCTYPE html>
<html>
<head><title>SendCustomerInfo</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
