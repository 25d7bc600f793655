<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.Activity>" %>
<% var routeValues = new { activityId = Model.Id }; %>
<div class="activity">
    <b><%: Model.PostedBy.DisplayName %></b> <a href="<%= Url.Content("~/streams/" + Model.To.FeedId + "/activities/" + Model.Id) %>"><%: Model.Text ?? Model.GetType().Name %></a>
    <% Html.RenderAction("RelativeTime", "Fragments", new { timeUtc = Model.PostedUtc }); %>
    <% if (Model is ShareFileActivity) { %> <a href="<%= Url.Content("~/Fragments/filelink?fileId=" + ((ShareFileActivity)Model).FileId + "&streamId=" + Model.To.FeedId) %>"><%: ((ShareFileActivity)Model).FileName %></a><% } %>
    <% if (Model is ShareLinkActivity) { %> <a href="<%: ((ShareLinkActivity)Model).LinkUrl %>"><%: ((ShareLinkActivity)Model).LinkUrl %></a><% } %>
    <% if (Model is ShareImageActivity) { %> <a href="<%= Url.Content("~/Fragments/imagedisplay?activityId=" + Model.Id) %>"><img src="<%= Url.Content("~/services/public/streams/" + Model.To.FeedId + "/images/" + ((ShareImageActivity)Model).ImageId + "?size=200") %>" alt="" /></a><% } %>
    <% if (Model is TaskActivity) { %> <a href="<%= Url.Content("~/Fragments/edit/" + Model.To.FeedId + "?activityId=" + Model.Id) %>">Edit</a><% } %>
    <% if (Model is TopLevelActivity) {
        Html.RenderAction("LikeLink", "Fragments", routeValues);
        if (true.Equals(ViewData["CanComment"])) Html.RenderAction("CommentLink", "Fragments", routeValues); %>
        <a href="<%= Url.Content("~/Fragments/shareactivity?activityId=" + Model.Id) %>">Share</a>
        <% if (true.Equals(ViewData["CanTag"])) { %> <a href="<%= Url.Content("~/Fragments/activitylistmembership?activityId=" + Model.Id) %>">Tags</a><% }
        Html.RenderAction("LikesSummary", "Fragments", routeValues);
        Html.RenderAction("SharesSummary", "Fragments", routeValues);
        Html.RenderAction("Comments", "Fragments", routeValues);
    } %>
</div>
