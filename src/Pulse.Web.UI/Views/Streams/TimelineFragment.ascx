<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% Html.RenderPartial("~/Views/Fragments/ActivitySet.ascx", Model); %>
