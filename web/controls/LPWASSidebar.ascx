<%@ Control Language="C#" AutoEventWireup="true" Inherits="MelriRa.LPWASSidebar" %>
<%-- The page that places this control calls Initialize(items...) in its Page_Load; Generate() puts the
     sidebar (div.menu / div.menuhidden) into this control; js/as.js folds it on a click on its caption. --%>
