<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<a class="file" href="<%: ViewData["FileUrl"] %>" data-file-id="<%= ViewData["FileId"] %>" data-stream-id="<%= ViewData["StreamId"] %>" data-cdn="<%= ViewData["UseCdnForDocument"] %>" data-from-cdn="<%= ViewData["FromCdn"] %>"><%: ViewData["FileName"] %></a>
