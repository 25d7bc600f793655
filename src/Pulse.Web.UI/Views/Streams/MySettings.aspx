<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var account = (Account)ViewData["MyAccount"]; %>
    <h1>My settings</h1>
    <form method="post" action="<%= Url.Content("~/services/streams/my/settings") %>">
        <% if ((bool)ViewData["AllowProfileEdit"]) { %>
        <p><label>Name <input type="text" name="DisplayName" value="<%: account.DisplayName %>" /></label></p>
        <p><label>E-mail <input type="text" name="EmailAddress" value="<%: account.EmailAddress %>" /></label></p>
        <% } else { %>
        <p><%: account.DisplayName %>, <%: account.EmailAddress %> (from the directory)</p>
        <% } %>
        <p><label><input type="checkbox" name="EmailNotifications"<%= (bool)ViewData["NotificationSetting"] ? " checked" : "" %> /> Send me notifications by e-mail</label></p>
        <p><input type="submit" value="Save" /></p>
    </form>
    <% Html.RenderPartial("OrgChart", ViewData["OrgChart"]); %>
</asp:Content>
