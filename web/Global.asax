<%@ Application Inherits="MelriRa.GlobalClass" Language="C#" %>
