<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.TopLevelActivity>" %>
<% if (Model.TotalLikes > 0) { %><a class="likes" href="<%= Url.Content("~/Fragments/likes?activityId=" + Model.Id) %>"><%: Model.TotalLikes %> like this</a><% } %>
