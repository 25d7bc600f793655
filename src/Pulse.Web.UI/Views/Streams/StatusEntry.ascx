<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<div class="status-entry" data-stream="<%: ViewData["postToStreamId"] %>">
    <textarea name="text" placeholder="<%: (StatusEntryMode)ViewData["Mode"] == StatusEntryMode.CommentOnly ? "Comment" : "Share something" %>"></textarea>
    <% if ((StatusEntryMode)ViewData["Mode"] == StatusEntryMode.Full) { %>
        <% foreach (var source in (IEnumerable<Pulse.Backend.FileSource>)ViewData["FileSources"]) { %>
            <a class="file-source" href="<%: source.Url %>"><%: source.Name %></a>
        <% } %>
    <% } %>
</div>
