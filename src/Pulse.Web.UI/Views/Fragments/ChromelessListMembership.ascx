<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<List<ListSummary>>" %>
<% foreach (var tree in (IEnumerable<Nordetra.TreeNode<ListSummary>>)ViewData["ListTrees"]) { %>
    <p class="tag-tree"><% for (var node = tree; node != null; node = node.Children.FirstOrDefault()) { %>/<a href="<%= Url.Content("~/streams/" + node.Value.FeedId + "/activities") %>">#<%: node.Value.Name %></a><% } %></p>
<% } %>
