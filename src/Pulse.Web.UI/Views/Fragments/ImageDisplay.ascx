<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.Activity>" %>
<div class="image">
<% if (Model is ShareImageActivity) { %><img src="<%= Url.Content("~/services/public/streams/" + Model.To.FeedId + "/images/" + ((ShareImageActivity)Model).ImageId) %>" alt="" /><% } %>
    <p><b><%: Model.PostedBy.DisplayName %></b> <%: Model.Text %></p>
<% if (Model is TopLevelActivity) {
    if (true.Equals(ViewData["CanComment"])) Html.RenderAction("CommentLink", "Fragments", new { activityId = Model.Id });
    Html.RenderAction("Comments", "Fragments", new { activityId = Model.Id });
} %>
</div>
