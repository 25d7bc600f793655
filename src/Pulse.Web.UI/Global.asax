<%@ Application Inherits="Pulse.Web.UI.MvcApplication" Language="C#" %>
