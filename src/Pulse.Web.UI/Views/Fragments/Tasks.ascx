<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.ActivitySet>" %>
<p class="tasks"><%: ViewData["TaskFilter"] %>, by <%: ViewData["Order"] %>:
<% foreach (var order in new[] { ActivityOrder.DueDate, ActivityOrder.RecentActivities }) { %>
    <a href="<%= Url.Content("~/Fragments/activityset?streamId=" + ViewData["postToStreamId"] + "&view=" + ViewData["View"] + "&viewId=" + (ViewContext.RouteData.Values["viewId"] ?? Request["viewId"]) + "&filter=Tasks&taskFilter=" + ViewData["TaskFilter"] + "&order=" + order) %>"><%: order %></a>
<% } %></p>
<% var index = 0; foreach (var task in Model.Activities) Html.RenderPartial("Task", task, new ViewDataDictionary(ViewData) { { "index", index++ } }); %>
<% Html.RenderPartial("ActivitySetMore", Model); %>
