<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var unread = ViewData["Notifications"] as IDictionary<Guid, long> ?? new Dictionary<Guid, long>(); %>
<ul class="nav">
<% foreach (var view in new[] { ActivityView.Personal, ActivityView.TopNews, ActivityView.Mentions, ActivityView.ReadLater }) { %>
    <li<%= view.Equals(ViewData["View"]) ? " class=\"selected\"" : "" %>><a href="<%= Url.Content("~/streams/my/activities?view=" + view) %>"><%: view %></a></li>
<% } %>
</ul>
<% if (ViewData["View"] != null) { var viewId = ViewData["ViewId"] ?? Request["viewid"]; %>
<ul class="filters">
<% foreach (ActivityFilter filter in Enum.GetValues(typeof(ActivityFilter))) { %>
    <li<%= filter.Equals(ViewData["Filter"]) ? " class=\"selected\"" : "" %>><a href="<%= Url.Content("~/streams/my/activities?view=" + (viewId != null ? "personal&viewid=" + viewId : ViewData["View"]) + "&filter=" + filter) %>"><%: filter %></a></li>
<% } %>
</ul>
<% } %>
<h3>Favorites</h3>
<ul class="favorites">
<% foreach (var item in Utility.GetFavorites()) { %>
    <li><a href="<%= item.Url %>"><%: item.Name %></a>
        <ul><% foreach (var child in item.Children) { %><li><a href="<%= child.Url %>"><%: child.Name %></a></li><% } %></ul></li>
<% } %>
</ul>
<h3>Apps</h3>
<ul class="apps">
<% foreach (var app in (IEnumerable<Pulse.Backend.ClientApp>)ViewData["Apps"]) { %>
    <li><a href="<%= Url.Content("~/streams/my/activities?appid=" + app.Id) %>"><%: app.Name %></a><% if (unread.ContainsKey(app.Id)) { %> (<%: unread[app.Id] %>)<% } %></li>
<% } %>
</ul>
<p><a href="<%= Url.Content("~/streams/my/messages") %>">Messages (<%: ViewData["UnreadMessages"] %>)</a>
    <a href="<%= Url.Content("~/streams/notifications") %>">Notifications (<%: ViewData["UnreadNotifications"] %>)</a></p>
