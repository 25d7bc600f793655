<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.ActivitySet>" %>
<% Func<Activity, string> followed = a => a is AccountRelatedActivity ? ((AccountRelatedActivity)a).ReferencedAccount.DisplayName : a is PageRelatedActivity ? ((PageRelatedActivity)a).ReferencedPage.Name : ((ListRelatedActivity)a).ReferencedList.Name; %>
<div class="activities" data-since-key="<%= Model.Activities.Select(a => a.PostedUtc).DefaultIfEmpty(DateTime.UtcNow).Max().Ticks %>">
<% if (false.Equals(ViewData["IsPublic"])) { %><p class="private"><%: ViewData["feedName"] %> is not public.</p><% } %>
<% if (true.Equals(ViewData["showOptions"])) foreach (var filter in new[] { ActivityFilter.All, ActivityFilter.Images, ActivityFilter.Files, ActivityFilter.Tasks }) { %>
    <a href="<%= Url.Content("~/Fragments/activityset?streamId=" + ViewData["postToStreamId"] + "&view=" + ViewData["View"] + "&filter=" + filter) %>"><%: filter %></a>
<% } %>
<% foreach (var kind in new[] { "User", "System", "Page", "List" }) {
    var groups = ViewData[kind + "FollowNotifications"] as System.Collections.IDictionary;
    if (groups != null) foreach (System.Collections.IEnumerable group in groups.Values) { var follows = group.Cast<Activity>(); %>
    <p class="follows"><%: follows.First().PostedBy.DisplayName %> follows <%: string.Join(", ", follows.Select(followed)) %></p>
<% } } %>
<% foreach (var activity in Model.Activities.Where(a => !(a is AccountRelatedActivity || a is PageRelatedActivity || a is ListRelatedActivity)))
    Html.RenderPartial("~/Views/Fragments/Activity.ascx", activity); %>
</div>
<% Html.RenderPartial("~/Views/Fragments/ActivitySetMore.ascx", Model); %>
