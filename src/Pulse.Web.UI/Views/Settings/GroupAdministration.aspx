<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var providers = (IEnumerable<Pulse.AuthenticationProviderDescription>)ViewData["AccountProviders"] ?? Enumerable.Empty<Pulse.AuthenticationProviderDescription>(); %>
    <h1>Groups</h1>
    <form method="post" action="<%= Url.Content("~/services/groups") %>">
        <p><label>Name <input type="text" name="Name" /></label></p>
        <p><label>Members sign in with
            <select name="AccountProviderId">
                <% foreach (var provider in providers) { %>
                <option value="<%: provider.Id %>"><%: provider.GetType().GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false).Cast<System.ComponentModel.DisplayNameAttribute>().Select(x => x.DisplayName).FirstOrDefault() ?? provider.GetType().Name %></option>
                <% } %>
            </select></label></p>
        <p><label><input type="checkbox" name="CanViewPublicContent" /> Members can view public content</label></p>
        <p><input type="submit" value="Create" /></p>
    </form>
</asp:Content>
