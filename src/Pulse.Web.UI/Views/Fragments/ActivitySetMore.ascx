<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.ActivitySet>" %>
<% if (Model.Activities.Count >= 20 && ViewData["postToStreamId"] != null) { %>
<a class="more" href="<%= Url.Content("~/Fragments/activityset?streamId=" + ViewData["postToStreamId"] + "&view=" + ViewData["View"] + "&filter=" + ViewData["Filter"] + "&viewId=" + (ViewContext.RouteData.Values["viewId"] ?? Request["viewId"])
    + "&taskFilter=" + ViewData["TaskFilter"] + "&order=" + ViewData["Order"] + "&previousKey=" + (Convert.ToInt32(ViewData["PreviousKey"]) + Model.Activities.Count)) %>">More</a>
<% } %>
