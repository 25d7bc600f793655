<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% Html.RenderPartial("Dates"); %>
<table><tr><th>Name</th><th>Count</th></tr><% foreach (var row in (List<AccountActivityStatistic>)Model) { %>
<tr><td><%: row.FirstName %> <%: row.LastName %></td><td><%: row.Count %></td></tr><% } %></table>
