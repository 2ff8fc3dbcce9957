<%@ WebService Language="C#" Class="DraleLia.LpWs" %>
