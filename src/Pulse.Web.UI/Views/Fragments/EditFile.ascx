<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.ShareFileActivity>" %>
<form method="post" enctype="multipart/form-data" action="<%= Url.Content("~/image/uploadfile") %>">
    <input type="hidden" name="fileId" value="<%= Model.FileId %>" /><input type="hidden" name="activityId" value="<%= Model.Id %>" />
    <input type="file" name="file" /> <input type="submit" value="Upload a new version of <%: Model.FileName %>" />
</form>
<% if (true.Equals(ViewData["EnableHistory"])) Html.RenderPartial("FileVersions", Model); %>
<% if (true.Equals(ViewData["CanComment"])) Html.RenderAction("CommentLink", "Fragments", new { activityId = Model.Id }); %>
