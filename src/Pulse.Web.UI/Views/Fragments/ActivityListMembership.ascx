<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<ul class="tags">
<% foreach (ListSummary tag in (System.Collections.IEnumerable)Model) { %>
    <li><a href="<%= Url.Content("~/streams/" + tag.FeedId + "/activities") %>"><%: tag.Name %></a></li>
<% } %>
</ul>
