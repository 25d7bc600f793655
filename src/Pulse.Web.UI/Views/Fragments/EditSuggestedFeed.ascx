<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<form method="post" action="<%= Url.Content("~/services/suggestedfeeds") %>">
    <input type="hidden" name="Id" value="<%: ViewContext.RouteData.Values["id"] ?? Request["Id"] %>" />
<% foreach (var stream in (IEnumerable<IHasFeed>)ViewData["SuggestedFeed"] ?? new IHasFeed[0]) { %>
    <label><input type="checkbox" name="Feeds" value="<%= stream.FeedId %>" checked="checked" /> <%: Pulse.Web.Backend.Current.Feeds.GetFeed(stream.FeedId).Name %></label>
<% } %>
    <input type="text" name="Feeds" /> <input type="submit" value="Save" />
</form>
