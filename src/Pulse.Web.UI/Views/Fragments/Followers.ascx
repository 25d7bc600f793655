<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<h3>Followers of <%: ViewData["Name"] %></h3>
<ul class="followers">
<% foreach (var person in (IEnumerable<UserAccount>)ViewData["People"]) { %>
    <li><a href="<%= Url.Content("~/streams/" + person.FeedId + "/activities") %>"><%: person.DisplayName %></a></li>
<% } %>
<% foreach (var list in (IEnumerable<ListSummary>)ViewData["Lists"] ?? new ListSummary[0]) { %>
    <li><a href="<%= Url.Content("~/streams/" + list.FeedId + "/activities") %>">#<%: list.Name %></a></li>
<% } %>
</ul>
