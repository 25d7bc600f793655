<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Experts on #<%: ViewData["Tag"] %></h1>
    <% var mine = (Pulse.Backend.ExpertiseEntry)ViewData["PersonalExpertise"]; %>
    <p>You posted <%: mine == null ? 0 : mine.Posts %> times about it.</p>
    <ol>
    <% foreach (var expert in (IEnumerable<Pulse.Backend.ExpertiseEntry>)ViewData["Experts"]) { var account = (Account)expert.User; %>
        <li><a href="<%= Url.Content("~/streams/" + account.FeedId + "/viewprofile") %>"><%: account.DisplayName %></a>: <%: expert.Posts %> posts</li>
    <% } %>
    </ol>
</asp:Content>
