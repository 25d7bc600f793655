<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Database</h1>
    <% if (Request["init"] == "true") { %><p>Step 1 of 3: name the database in which Pulse keeps its data.</p><% } %>
    <form method="post" action="<%= Url.Content("~/services/settings/database") %>">
        <input type="hidden" name="init" value="<%: Request["init"] %>" />
        <input type="hidden" name="returnUrl" value="<%: ViewData["returnUrl"] %>" />
        <input type="hidden" name="New" value="<%: ViewData["New"] %>" />
        <p><label>Server <input type="text" name="ServerName" value="<%: ViewData["ServerName"] %>" /></label></p>
        <p><label>Database <input type="text" name="DatabaseName" value="<%: ViewData["DatabaseName"] %>" /></label></p>
        <p><label><input type="radio" name="AuthenticationType" value="windows" <%= (string)ViewData["AuthenticationType"] == "windows" ? "checked=\"checked\"" : "" %> /> Windows authentication</label>
           <label><input type="radio" name="AuthenticationType" value="sql" <%= (string)ViewData["AuthenticationType"] == "sql" ? "checked=\"checked\"" : "" %> /> SQL Server authentication</label></p>
        <p><label>SQL user name <input type="text" name="SqlUserName" value="<%: ViewData["SqlUserName"] %>" /></label></p>
        <p><label>SQL password <input type="password" name="SqlPassword" value="<%: ViewData["SqlPassword"] %>" /></label></p>
        <p>Administrator of the server:</p>
        <p><label>Domain <input type="text" name="AdminDomain" value="<%: ViewData["AdminDomain"] %>" /></label></p>
        <p><label>User name <input type="text" name="AdminUserName" value="<%: ViewData["AdminUserName"] %>" /></label></p>
        <p><label>Password <input type="password" name="AdminPassword" value="<%: ViewData["AdminPassword"] %>" /></label></p>
        <p><input type="submit" value="Save" /></p>
    </form>
</asp:Content>
