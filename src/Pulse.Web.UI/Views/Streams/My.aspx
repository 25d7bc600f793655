<%@ Page Language="C#" MasterPageFile="~/Views/Shared/ThreeColumn.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%: ViewData["View"] ?? ActivityView.Personal %></h1>
    <% Html.RenderAction("ActivitySet", "Fragments", new { streamId = ViewData["PostToStreamId"], view = ViewData["View"] ?? ActivityView.Personal, filter = ViewData["Filter"], viewId = ViewData["ViewId"] }); %>
</asp:Content>
<asp:Content ContentPlaceHolderID="RightContent" runat="server">
    <h3>Suggestions</h3>
    <% foreach (var account in (IEnumerable<Account>)ViewData["Suggestions"]) { %>
        <p><a href="<%= Url.Content("~/streams/" + account.FeedId + "/activities") %>"><%: account.DisplayName %></a></p>
    <% } %>
    <% foreach (var page in (IEnumerable<PageSummary>)ViewData["Invites"] ?? new PageSummary[0]) { %>
        <p>Invited to <a href="<%= Url.Content("~/streams/" + page.FeedId + "/activities") %>"><%: page.Name %></a></p>
    <% } %>
    <% foreach (var page in (IEnumerable<PageSummary>)ViewData["PagesWithPermission"] ?? new PageSummary[0]) { %>
        <p><a href="<%= Url.Content("~/streams/" + page.FeedId + "/activities") %>"><%: page.Name %></a></p>
    <% } %>
</asp:Content>
<asp:Content ContentPlaceHolderID="LeftContent" runat="server"><% Html.RenderAction("MyNav", "Fragments"); %></asp:Content>
