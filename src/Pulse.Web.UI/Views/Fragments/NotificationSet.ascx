<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.NotificationSet>" %>
<div class="notifications" data-sincekey="<%: Model.SinceKey %>" data-versionkey="<%: Utility.GetVersionHash() %>">
    <p><%: ViewData["UnreadTotal"] %> unread <% foreach (var type in Enum.GetNames(typeof(NotificationFilter))) { %><a href="?type=<%: type %>"><%: type %></a> <% } %></p>
    <% foreach (var notification in Model.Notifications) { %>
        <p class="<%= notification.IsRead ? "read" : "unread" %>"><a href="<%= Url.Content("~/" + notification.Url + "?nid=" + notification.Id) %>"><%: notification.Text %></a> <%: notification.CreatedUtc.ToString("u") %></p>
    <% } %>
    <% if (Model.PreviousKey != null) { %><a href="<%= Request.Path + "?previousKey=" + Model.PreviousKey %>">Older</a><% } %>
</div>
