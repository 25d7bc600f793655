<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- The org chart node of the model: its managers, top first, then the people it manages. --%>
<% var node = (Nordetra.TreeNode<Account>)Model;
   var managers = new List<Account>();
   for (var manager = node.Parent; manager != null; manager = manager.Parent) managers.Insert(0, manager.Value);
   foreach (var group in new[] { new { Name = "Managers", Accounts = managers }, new { Name = "Manages", Accounts = node.Children.Select(x => x.Value).ToList() } }) { %>
    <h3><%: group.Name %></h3>
    <% foreach (var account in group.Accounts) { %><p><a href="<%= Url.Content("~/streams/" + account.FeedId + "/viewprofile") %>"><%: account.DisplayName %></a></p><% } %>
<% } %>
