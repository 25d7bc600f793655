<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<h3>Suggested for you</h3>
<ul class="suggested">
<% foreach (var account in (IEnumerable<Account>)ViewData["SuggestedAccount"]) { %>
    <li><a href="<%= Url.Content("~/streams/" + account.FeedId + "/activities") %>"><%: account.DisplayName %></a> <% Html.RenderAction("AccountFeedSubscription", new { stream = account }); %></li>
<% } %>
<% foreach (var page in (IEnumerable<PageSummary>)ViewData["SuggestedPage"]) { %>
    <li><a href="<%= Url.Content("~/streams/" + page.FeedId + "/activities") %>"><%: page.Name %></a> <% Html.RenderAction("PageFeedSubscription", new { stream = page }); %></li>
<% } %>
<% foreach (var list in (IEnumerable<ListSummary>)ViewData["SuggestedTag"]) { %>
    <li><a href="<%= Url.Content("~/streams/" + list.FeedId + "/activities") %>">#<%: list.Name %></a> <% Html.RenderAction("ListSubscription", new { list }); %></li>
<% } %>
</ul>
<form method="post" action="<%= Url.Content("~/services/suggestedfeeds/read") %>">
<% foreach (var feed in (IEnumerable<Pulse.Backend.SuggestedFeed>)ViewData["SuggestedFeeds"]) { %><input type="hidden" name="Id" value="<%= feed.Id %>" /><% } %>
    <input type="submit" value="Dismiss" />
</form>
