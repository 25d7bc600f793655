<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.TaskActivity>" %>
<form method="post" action="<%= Url.Content("~/services/streams/" + ViewData["PostToStreamId"] + "/tasks" + (Model == null ? "" : "/" + Model.Id)) %>">
    <textarea name="text"><%: Model == null ? "" : Model.Text %></textarea> <input type="submit" value="Save task" />
</form>
<% if (Model != null && true.Equals(ViewData["CanComment"])) Html.RenderAction("CommentLink", "Fragments", new { activityId = Model.Id }); %>
