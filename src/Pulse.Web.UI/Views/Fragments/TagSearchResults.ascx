<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var stats = (Dictionary<Guid, ListFollowerStats>)ViewData["FollowerStats"]; %>
<ul>
<% foreach (var list in (List<ListSummary>)Model) { %>
    <li><a href="<%= Url.Content("~/streams/" + list.FeedId + "/activities") %>">#<%: list.Name %></a>:
        <%: stats[list.Id].Updates %> updates, <%: stats[list.Id].Followers %> followers</li>
<% } %>
</ul>
<% Html.RenderPartial("Pager", "tags"); %>
