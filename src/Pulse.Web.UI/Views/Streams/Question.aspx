<%@ Page Language="C#" MasterPageFile="~/Views/Shared/ThreeColumn.master" Inherits="System.Web.Mvc.ViewPage<Pulse.QuestionActivity>" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Question</h1>
    <% Html.RenderPartial("ActivityDetail", Model); %>
</asp:Content>
<asp:Content ContentPlaceHolderID="RightContent" runat="server">
    <h3>People who answer</h3>
    <% foreach (var account in (IEnumerable<Account>)ViewData["FeaturedPeople"]) { %>
        <p><a href="<%= Url.Content("~/streams/" + account.FeedId + "/activities") %>"><%: account.DisplayName %></a></p>
    <% } %>
    <h3>Tags of questions</h3>
    <% foreach (var list in (IEnumerable<ListSummary>)ViewData["FeaturedLists"]) { %>
        <p><a href="<%= Url.Content("~/streams/" + list.FeedId + "/activities") %>"><%: list.Name %></a></p>
    <% } %>
    <h3>My tags</h3>
    <% foreach (var list in (IEnumerable<ListSummary>)ViewData["ListExpertise"]) { %>
        <p><a href="<%= Url.Content("~/streams/" + list.FeedId + "/activities") %>"><%: list.Name %></a></p>
    <% } %>
</asp:Content>
