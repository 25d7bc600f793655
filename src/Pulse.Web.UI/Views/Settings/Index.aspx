<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var settings = (Pulse.Settings)ViewData["Settings"]; %>
    <h1>Settings</h1>
    <p>Site address: <%: settings.SiteUrl ?? "not set" %></p>
    <ul>
        <li><a href="<%= Url.Content("~/Settings/General") %>">General</a></li>
        <% if (!(bool)ViewData["CloudModeEnabled"]) { %>
        <li><a href="<%= Url.Content("~/Settings/Database") %>">Database</a></li>
        <li><a href="<%= Url.Content("~/Settings/Queue") %>">Queue</a></li>
        <% } %>
        <li><a href="<%= Url.Content("~/Settings/Authentication") %>">Authentication</a></li>
        <li><a href="<%= Url.Content("~/Settings/EmbedSecurity") %>">Embed security</a></li>
        <li><a href="<%= Url.Content("~/Settings/Cdn") %>">Content delivery networks</a></li>
        <li><a href="<%= Url.Content("~/Settings/Certificate") %>">Certificate</a></li>
        <li><a href="<%= Url.Content("~/Settings/UserAdministration") %>">Users</a></li>
        <li><a href="<%= Url.Content("~/Settings/GroupAdministration") %>">Groups</a></li>
        <li><a href="<%= Url.Content("~/Settings/Entity") %>">Entity types</a></li>
        <li><a href="<%= Url.Content("~/Settings/FileSource") %>">File sources</a></li>
        <li><a href="<%= Url.Content("~/Settings/SuggestedFeeds") %>">Suggested feeds</a></li>
        <li><a href="<%= Url.Content("~/Settings/Log") %>">Log</a></li>
    </ul>
</asp:Content>
