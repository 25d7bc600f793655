<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.ActivitySet>" %>
<div class="images">
<% foreach (var image in Model.Activities.OfType<ShareImageActivity>()) { %>
    <a href="<%= Url.Content("~/Fragments/photodisplay?activityId=" + image.Id) %>"><img src="<%= Url.Content("~/services/public/streams/" + image.To.FeedId + "/images/" + image.ImageId + "?size=200") %>" alt="<%: image.Text %>" /></a>
<% } %>
</div>
<% Html.RenderPartial("ActivitySetMore", Model); %>
