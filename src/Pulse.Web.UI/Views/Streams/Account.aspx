<%@ Page Language="C#" MasterPageFile="~/Views/Shared/ThreeColumn.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%: ((Account)ViewData["Account"]).DisplayName %></h1>
    <p><% foreach (var badge in (IEnumerable<string>)ViewData["Badges"]) { %><span class="badge"><%: badge %></span> <% } %></p>
    <% Html.RenderAction("ActivitySet", "Fragments", new { streamId = ViewData["PostToStreamId"], view = ActivityView.PublicTimeline.Equals(ViewData["View"]) ? ActivityView.Timeline : ViewData["View"], filter = ViewData["Filter"], viewId = ViewData["ViewId"] }); %>
</asp:Content>
