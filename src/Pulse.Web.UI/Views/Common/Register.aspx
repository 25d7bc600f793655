<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="Pulse.Web.UI.Resources" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server"><%= Strings.SetupYourAccount %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var account = (Pulse.Account)ViewData["Account"]; %>
    <h1><%= Strings.SetupYourAccount %></h1>
    <p><%= Html.Encode(account.DisplayName) %> (<%= (bool)ViewData["CanViewPublicContent"] ? Strings.Employee : Strings.Customer %>)</p>
    <p><%= Strings.HowWouldYouLikeToLogIn %></p>
    <form method="post" action="<%= Url.Content("~/services/accounts/register") %>">
        <input type="hidden" name="code" value="<%= Html.Encode(ViewData["registrationCode"]) %>" />
        <% if (ViewData["fromFederatedLoginReturn"] != null) { %>
        <input type="hidden" name="authenticationToken" value="<%= Html.Encode(ViewData["authenticationToken"]) %>" />
        <input type="hidden" name="federatedAuthProviderId" value="<%= ViewData["federatedAuthProviderId"] %>" />
        <% } else { %>
        <p><%= Strings.WithMyEmailAddressAndPassword %></p>
        <p><label><%= Strings.EmailAddress %> <input type="text" name="txtUserName" value="<%= Html.Encode(account.EmailAddress) %>" /></label></p>
        <p><label><%= Strings.Password %> <input type="password" name="txtPassword" /></label></p>
        <% } %>
        <p><button type="submit"><%= Strings.Continue %></button></p>
    </form>
    <% if (ViewData["fromFederatedLoginReturn"] == null) { %>
        <% foreach (var provider in (Pulse.PulseConfiguration.Current.GetSettings().AuthenticationProviders ?? new List<Pulse.AuthenticationProviderDescription>()).OfType<Pulse.FederatedAuthenticationProviderDescription>()) { %>
    <p><a href="<%= Url.Content("~/common/federatedregister?code=" + HttpUtility.UrlEncode((string)ViewData["registrationCode"])) %>"><%= Html.Encode(provider.IssuerName) %></a></p>
        <% } %>
    <% } %>
</asp:Content>
