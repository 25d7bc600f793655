<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.TopLevelActivity>" %>
<% var liked = Pulse.Web.Backend.Current.Activities.Cache.ListChildren(Model.Id, "Like").Any(like => like.PostedBy.Id == PulseContext.Current.SecurityContext.Account.Id); %>
<a class="like" id="<%: ViewData["prefix"] %>like-<%= Model.Id %>" data-activity-id="<%= Model.Id %>"><%= liked ? "Unlike" : "Like" %></a>
