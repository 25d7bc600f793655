<%@ Page Language="C#" MasterPageFile="~/Views/Shared/ThreeColumn.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%: ((PageSummary)ViewData["Page"]).Name %></h1>
    <% if (ViewData["ParentName"] != null) { %>
        <p>in <a href="<%= Url.Content("~/streams/" + ViewData["ParentStreamId"] + "/activities") %>"><%: ViewData["ParentName"] %></a></p>
    <% } %>
    <% if (ViewData["EmailAddress"] != null) { %><p><%: ViewData["EmailAddress"] %></p><% } %>
    <% Html.RenderAction("ActivitySet", "Fragments", new { streamId = ViewData["PostToStreamId"], view = ViewData["View"] ?? ActivityView.Personal, filter = ViewData["Filter"], viewId = ViewData["ViewId"] }); %>
</asp:Content>
<asp:Content ContentPlaceHolderID="LeftContent" runat="server"><% Html.RenderAction("MyNav", "Fragments"); %></asp:Content>
<asp:Content ContentPlaceHolderID="RightContent" runat="server">
    <% var page = (PageSummary)ViewData["Page"]; %>
    <% Html.RenderAction("PageFeedSubscription", "Fragments", new { stream = page }); %>
    <% Html.RenderAction("ChromelessListMembership", "Fragments", new { streamId = page.FeedId }); %>
    <% Html.RenderAction("Followers", "Fragments", new { feedId = page.FeedId }); %>
</asp:Content>
