<%@ Page Language="C#" MasterPageFile="~/Views/Shared/ThreeColumn.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%: ((Account)ViewData["Account"]).DisplayName %></h1>
    <p><% foreach (var badge in (IEnumerable<string>)ViewData["Badges"]) { %><span class="badge"><%: badge %></span> <% } %></p>
    <% Html.RenderAction("ActivitySet", "Fragments", new { streamId = ViewData["PostToStreamId"], view = ActivityView.PublicTimeline.Equals(ViewData["View"]) ? ActivityView.Timeline : ViewData["View"], filter = ViewData["Filter"], viewId = ViewData["ViewId"] }); %>
</asp:Content>
<asp:Content ContentPlaceHolderID="LeftContent" runat="server"><% Html.RenderAction("MyNav", "Fragments"); %></asp:Content>
<asp:Content ContentPlaceHolderID="RightContent" runat="server">
    <% var account = (Account)ViewData["Account"]; %>
    <% Html.RenderAction("AccountFeedSubscription", "Fragments", new { stream = account }); %>
    <% Html.RenderAction("KnowsAbout", "Fragments", new { accountId = account.Id }); %>
    <% Html.RenderAction("ChromelessListMembership", "Fragments", new { streamId = account.FeedId }); %>
    <% Html.RenderAction("Followers", "Fragments", new { feedId = account.FeedId }); %>
    <% Html.RenderAction("Following", "Fragments", new { streamId = account.FeedId }); %>
</asp:Content>
