<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Followed by <a href="<%= Url.Content("~/streams/" + ViewData["StreamId"] + "/activities") %>"><%: ViewData["Name"] %></a></h1>
    <% if (ViewData["CanEdit"] as bool? == true) { %><a href="<%= Url.Content("~/streams/" + ViewData["StreamId"] + "/settings") %>">Settings</a><% } %>
    <% Html.RenderAction("Following", "Fragments", new { streamId = ((ListSummary)ViewData["List"]).FeedId }); %>
</asp:Content>
