<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var stats = (Dictionary<Guid, FollowerStats>)ViewData["FollowerStats"]; %>
<ul>
<% foreach (var system in (List<SystemAccount>)Model) { %>
    <li><a href="<%= Url.Content("~/streams/" + system.FeedId + "/activities") %>"><%: system.DisplayName %></a>:
        <%: stats[system.Id].Updates %> updates, <%: stats[system.Id].Followers %> followers</li>
<% } %>
</ul>
<% Html.RenderPartial("Pager", "systems"); %>
