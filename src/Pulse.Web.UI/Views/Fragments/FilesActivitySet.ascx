<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.ActivitySet>" %>
<table class="files">
<% if (ViewData["SkipHeader"] == null) { %><tr><th>File</th><th>Activity</th><th>Posted by</th></tr><% } %>
<% foreach (var file in Model.Activities.OfType<ShareFileActivity>()) { %>
    <tr><td><a href="<%= Url.Content("~/Fragments/filelink?fileId=" + file.FileId + "&streamId=" + file.To.FeedId) %>"><%: file.FileName %></a></td>
        <td><a href="<%= Url.Content("~/streams/" + file.To.FeedId + "/activities/" + file.Id) %>"><%: file.Text %></a></td><td><%: file.PostedBy.DisplayName %></td></tr>
<% } %>
</table>
<% Html.RenderPartial("ActivitySetMore", Model); %>
