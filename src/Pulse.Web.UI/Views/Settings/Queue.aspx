<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Queue</h1>
    <% if (Request["init"] == "true") { %><p>Step 2 of 3: name the RabbitMQ server through which Pulse sends its work.</p><% } %>
    <form method="post" action="<%= Url.Content("~/services/settings/queue") %>">
        <input type="hidden" name="init" value="<%: Request["init"] %>" />
        <p><label>Server <input type="text" name="QueueServer" value="<%: ViewData["QueueServer"] %>" /></label></p>
        <p><label>User name <input type="text" name="QueueUserName" value="<%: ViewData["QueueUserName"] %>" /></label></p>
        <p><label>Password <input type="password" name="QueuePassword" value="<%: ViewData["QueuePassword"] %>" /></label></p>
        <p><label><input type="checkbox" name="QueuesMirrored" <%= (bool)ViewData["QueuesMirrored"] ? "checked=\"checked\"" : "" %> /> Mirror the queues on all nodes</label></p>
        <p>Administrator of the server:</p>
        <p><label>Domain <input type="text" name="AdminDomain" value="<%: ViewData["AdminDomain"] %>" /></label></p>
        <p><label>User name <input type="text" name="AdminUserName" value="<%: ViewData["AdminUserName"] %>" /></label></p>
        <p><label>Password <input type="password" name="AdminPassword" value="<%: ViewData["AdminPassword"] %>" /></label></p>
        <p><input type="submit" value="Save" /></p>
    </form>
</asp:Content>
