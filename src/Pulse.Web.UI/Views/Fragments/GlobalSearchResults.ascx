<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% foreach (var part in new[] { "Users", "Pages", "Lists", "Systems", "Questions" }) { %>
    <h3><%: part %></h3>
    <% Html.RenderPartial("Matches", ViewData[part]); %>
<% } %>
