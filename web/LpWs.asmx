<%@ WebService Language="C#" Class="LpWeb.LpWs" %>
