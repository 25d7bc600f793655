<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var settings = (Pulse.Settings)ViewData["Settings"];
       var email = settings.NotificationEmailConfig ?? new Pulse.Backend.NotificationEmailConfig(); %>
    <h1>General settings</h1>
    <form method="post" action="<%= Url.Content("~/services/settings/general") %>">
        <p><label>Site address <input type="text" name="SiteUrl" value="<%: settings.SiteUrl %>" /></label></p>
        <p><label>User profile address <input type="text" name="UserProfileUrl" value="<%: settings.UserProfileUrl %>" /></label></p>
        <p><label>Host site address <input type="text" name="HostSiteUrl" value="<%: settings.HostSiteUrl %>" /></label></p>
        <p><label>Default language <input type="text" name="DefaultLanguage" value="<%: settings.DefaultLanguage %>" /></label></p>
        <p><label>Supported languages <input type="text" name="SupportedLanguagesList" value="<%: string.Join(",", settings.SupportedLanguagesList ?? new List<string>()) %>" /></label></p>
        <p><label><input type="checkbox" name="EnableClientAccess" <%= settings.EnableClientAccess ? "checked=\"checked\"" : "" %> /> Customers may sign in</label></p>
        <p><label><input type="checkbox" name="EnableVideoEncoding" <%= settings.EnableVideoEncoding ? "checked=\"checked\"" : "" %> /> Encode uploaded videos</label></p>
        <p><label>Account synchronisation every <input type="text" name="AccountSyncPeriod" value="<%: ViewData["AccountSyncPeriod"] %>" /> minutes (0: off)</label></p>
        <p><label><input type="checkbox" name="PageCanHaveAddress" <%= email.PageCanHaveAddress ? "checked=\"checked\"" : "" %> /> Groups may have an e-mail address</label></p>
        <p><label>Group address prefix <input type="text" name="PageAddressPrefix" value="<%: email.PageAddressPrefix %>" /></label></p>
        <p><label>Group address suffix <input type="text" name="PageAddressSuffix" value="<%: email.PageAddressSuffix %>" /></label></p>
        <p><input type="submit" value="Save" /></p>
    </form>
</asp:Content>
