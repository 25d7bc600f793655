<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var groups = ((IEnumerable<Pulse.Group>)ViewData["Groups"]).ToList(); %>
    <h1>Suggested feeds</h1>
    <p>The streams that Pulse suggests to the members of each group that can view public content.</p>
    <% if (groups.Count == 0) { %><p>No group can view public content.</p><% } %>
    <% foreach (var group in groups) { %>
    <form method="post" action="<%= Url.Content("~/services/suggestedfeeds") %>">
        <input type="hidden" name="GroupId" value="<%: group.Id %>" />
        <h2><%: group.Name %></h2>
        <p><label>Suggested streams <input type="text" name="Feeds" /></label> <input type="submit" value="Save" /></p>
    </form>
    <% } %>
</asp:Content>
