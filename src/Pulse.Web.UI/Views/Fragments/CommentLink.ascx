<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.TopLevelActivity>" %>
<a class="comment" data-activity-id="<%= Model.Id %>">Comment</a>
