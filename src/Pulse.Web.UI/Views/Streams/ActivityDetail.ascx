<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.Activity>" %>
<div class="activity">
    <p><b><%: Model.PostedBy.DisplayName %></b> in <a href="<%= Url.Content("~/streams/" + Model.To.FeedId + "/activities") %>"><%: ((IFeed)Model.To).Name %></a>
        <%: Model.PostedUtc.ToString("u") %></p>
    <p><%: Model.Text %></p>
    <% var topLevel = Model as TopLevelActivity; if (topLevel != null) { %>
        <p><%: topLevel.TotalLikes %> likes, <%: topLevel.TotalComments %> comments</p>
        <% Html.RenderAction("Comments", "Fragments", new { activityId = Model.Id, showAll = true }); %>
    <% } %>
</div>
