<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<div data-tagbox="<%: ViewData["tagBox"] %>">
<% foreach (var part in new[] { "Users", "Pages", "Files" }) { %>
    <h3><%: part %></h3>
    <% Html.RenderPartial("Matches", ViewData[part] ?? new object[0]); %>
<% } %>
</div>
