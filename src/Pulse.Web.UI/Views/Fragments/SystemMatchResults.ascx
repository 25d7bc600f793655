<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.IEnumerable>" %>
<% Html.RenderPartial("Matches", Model); %>
