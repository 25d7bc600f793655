<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<FollowerStats>" %>
<% var url = Url.Content("~/streams/" + ViewData["StreamId"]); %>
<ul class="follower-stats">
    <li><%: Model.Updates %> updates</li>
    <li><a href="<%= url %>/followers"><%: Model.Followers %> followers</a></li>
<% if (!(Model is PageFollowerStats)) { %>
    <li><a href="<%= url %>/following"><%: Model.Following %> following</a></li>
<% } %>
</ul>
