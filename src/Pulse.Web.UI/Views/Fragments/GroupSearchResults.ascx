<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var stats = (Dictionary<Guid, FollowerStats>)ViewData["FollowerStats"]; %>
<ul>
<% foreach (var page in (List<PageSummary>)Model) { %>
    <li><a href="<%= Url.Content("~/streams/" + page.FeedId + "/activities") %>"><%: page.Name %></a>:
        <%: stats[page.Id].Updates %> updates, <%: stats[page.Id].Followers %> followers</li>
<% } %>
</ul>
<% Html.RenderPartial("Pager", "groups"); %>
