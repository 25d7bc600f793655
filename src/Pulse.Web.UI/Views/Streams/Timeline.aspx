<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Timeline</h1>
    <p><% foreach (var range in new[] { "today", "lastWeek", "lastMonth", "lastYear" }) { %>
        <a href="<%= Url.Content("~/streams/TimelineFragment?dateRange=" + range) %>"><%: range %></a>
    <% } %></p>
    <% Html.RenderPartial("~/Views/Fragments/ActivitySet.ascx", Model); %>
</asp:Content>
