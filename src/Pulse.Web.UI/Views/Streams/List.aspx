<%@ Page Language="C#" MasterPageFile="~/Views/Shared/ThreeColumn.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>#<%: ViewData["Tag"] %></h1>
    <% Html.RenderAction("ActivitySet", "Fragments", new { streamId = ViewData["PostToStreamId"], view = ViewData["View"] ?? ActivityView.Personal, filter = ViewData["Filter"], viewId = ViewData["ViewId"] }); %>
</asp:Content>
<asp:Content ContentPlaceHolderID="RightContent" runat="server">
    <% var list = (ListSummary)ViewData["List"]; %>
    <% Html.RenderAction("ListSubscription", "Fragments", new { list }); %>
    <% Html.RenderAction("Followers", "Fragments", new { feedId = list.FeedId }); %>
    <% Html.RenderAction("Following", "Fragments", new { streamId = list.FeedId }); %>
    <% var node = (Nordetra.TreeNode<ListSummary>)ViewData["CurrentTreeNode"]; %>
    <% if (node.Parent != null) { %>
        <h3>in <a href="<%= Url.Content("~/streams/" + node.Parent.Value.FeedId + "/activities") %>"><%: node.Parent.Value.Name %></a></h3>
    <% } %>
    <% foreach (var child in node.Children) { %>
        <p><a href="<%= Url.Content("~/streams/" + child.Value.FeedId + "/activities") %>"><%: child.Value.Name %></a></p>
    <% } %>
    <h3>People</h3>
    <% foreach (var account in (IEnumerable<Account>)ViewData["FeaturedPeople"]) { %>
        <p><a href="<%= Url.Content("~/streams/" + account.FeedId + "/activities") %>"><%: account.DisplayName %></a></p>
    <% } %>
</asp:Content>
<asp:Content ContentPlaceHolderID="LeftContent" runat="server"><% Html.RenderAction("MyNav", "Fragments"); %></asp:Content>
