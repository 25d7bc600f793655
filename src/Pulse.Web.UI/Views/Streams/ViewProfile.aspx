<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var account = (Account)ViewData["Account"]; %>
    <h1><a href="<%= Url.Content("~/streams/" + account.FeedId + "/activities") %>"><%: account.DisplayName %></a></h1>
    <p><%: account.EmailAddress %></p>
    <% Html.RenderPartial("OrgChart", ViewData["OrgChart"]); %>
    <h3>Knows about</h3>
    <% foreach (var list in (IEnumerable<ListSummary>)ViewData["Expertise"]) { %>
        <p><a href="<%= Url.Content("~/streams/" + list.FeedId + "/activities") %>">#<%: list.Name %></a></p>
    <% } %>
</asp:Content>
