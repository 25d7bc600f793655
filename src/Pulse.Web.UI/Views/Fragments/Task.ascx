<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.Activity>" %>
<div class="task" data-index="<%= ViewData["index"] %>"><b><%: Model.PostedBy.DisplayName %></b> <%: Model.Text %>
    <a href="<%= Url.Content("~/Fragments/edit/" + Model.To.FeedId + "?activityId=" + Model.Id) %>">Edit</a></div>
