<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Content delivery networks</h1>
    <% var cdns = Pulse.Web.Backend.Current.Settings.GetCdnConfigs().ToList(); %>
    <% if (cdns.Count == 0) { %><p>No content delivery network is configured.</p><% } %>
    <% foreach (var cdn in cdns) { %>
    <form method="post" action="<%= Url.Content("~/services/settings/cdns") %>">
        <input type="hidden" name="Id" value="<%: cdn.Id %>" />
        <p><%: cdn.Id %></p>
        <p><label><input type="checkbox" name="Disabled" <%= cdn.Disabled ? "checked=\"checked\"" : "" %> /> Disabled</label>
           <label><input type="checkbox" name="ForDocument" <%= cdn.ForDocument ? "checked=\"checked\"" : "" %> /> Serves documents</label>
           <input type="submit" value="Save" /></p>
    </form>
    <% } %>
</asp:Content>
