<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<h3><%: ViewData["Name"] %> follows</h3>
<ul class="following">
<% foreach (var person in (IEnumerable<UserAccount>)ViewData["People"]) { %>
    <li><a href="<%= Url.Content("~/streams/" + person.FeedId + "/activities") %>"><%: person.DisplayName %></a></li>
<% } %>
<% foreach (var list in (IEnumerable<ListSummary>)ViewData["Lists"] ?? new ListSummary[0]) { %>
    <li><a href="<%= Url.Content("~/streams/" + list.FeedId + "/activities") %>">#<%: list.Name %></a></li>
<% } %>
<% foreach (var page in ((IEnumerable<PageSummary>)ViewData["Pages"]).Union((IEnumerable<PageSummary>)ViewData["Systems"])) { %>
    <li><a href="<%= Url.Content("~/streams/" + page.FeedId + "/activities") %>"><%: page.Name %></a></li>
<% } %>
<% foreach (var search in (IEnumerable<SearchSubscription>)ViewData["Searches"]) { %>
    <li><a href="<%= Url.Content("~/search/words?p=" + Url.Encode(search.Phrase)) %>">&quot;<%: search.Phrase %>&quot;</a></li>
<% } %>
</ul>
