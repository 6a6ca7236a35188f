<%@ Application Inherits="LPWASInterface.GlobalClass" Language="C#" %>
