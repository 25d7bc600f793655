<%@ Page Language="C#" MasterPageFile="~/Views/Shared/ThreeColumn.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>My stream</h1>
    <% Html.RenderAction("ActivitySet", "Fragments", new { streamId = ViewData["PostToStreamId"], view = ViewData["View"] ?? ActivityView.Personal, filter = ViewData["Filter"], viewId = ViewData["ViewId"] }); %>
</asp:Content>
<asp:Content ContentPlaceHolderID="RightContent" runat="server">
    <h3>My groups</h3>
    <% foreach (var page in (IEnumerable<PageSummary>)ViewData["PagesWithPermission"]) { %>
        <p><a href="<%= Url.Content("~/streams/" + page.FeedId + "/activities") %>"><%: page.Name %></a></p>
    <% } %>
</asp:Content>
<asp:Content ContentPlaceHolderID="LeftContent" runat="server"><% Html.RenderAction("MyNav", "Fragments"); %></asp:Content>
