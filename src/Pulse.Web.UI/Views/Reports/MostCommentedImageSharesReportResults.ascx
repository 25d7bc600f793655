<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% Html.RenderPartial("Activities"); %>