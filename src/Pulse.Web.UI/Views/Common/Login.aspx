<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="Pulse.Web.UI.Resources" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server"><%= Strings.Login %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var oAuth = (bool)ViewData["OAuth"]; %>
    <h1><%= Strings.Login %></h1>
    <div id="login-result"><% if (ViewData["loginError"] != null) { %><span class="error" style="display: block"><%= Html.Encode(ViewData["loginError"]) %></span><% } %></div>
    <% foreach (var provider in Pulse.PulseConfiguration.Current.GetSettings().AuthenticationProviders ?? new List<Pulse.AuthenticationProviderDescription>()) { %>
        <% if (provider is Pulse.DirectAuthenticationProviderDescription) { %>
        <form class="login-form" method="post" action="<%= Url.Content("~/common/loginpost") %>">
            <input type="hidden" name="authentication-provider-id" value="<%= provider.Id %>" />
            <input type="hidden" name="oAuth" value="<%= oAuth ? "true" : "false" %>" />
            <p><label><%= Strings.Username %> <input type="text" name="txtUserName" /></label></p>
            <p><label><%= Strings.Password %> <input type="password" name="txtPassword" /></label></p>
            <p><label><input type="checkbox" name="chkRememberMe" /> <%= Strings.KeepMeSignedIn %></label></p>
            <p><button type="submit"><%= Strings.Login %></button> <a href="<%= Url.Content("~/common/forgotpassword") %>"><%= Strings.ForgotYourPassword %></a></p>
        </form>
        <% } else if (provider is Pulse.FederatedAuthenticationProviderDescription) { %>
        <form method="post" action="<%= Url.Content("~/common/federatedlogin") %>"><button type="submit"><%= Html.Encode(((Pulse.FederatedAuthenticationProviderDescription)provider).IssuerName) %></button></form>
        <% } else if (provider is Pulse.OpenIdAuthenticationProviderDescription) { %>
        <form method="post" action="<%= Url.Content("~/common/openidloginpost") %>"><button type="submit">OpenID</button></form>
        <% } %>
    <% } %>
    <% if (!oAuth) { %>
    <script type="text/javascript">
        // Signs in without leaving the page: an empty answer means success, anything else is the error to show.
        var forms = document.querySelectorAll('form.login-form');
        for (var i = 0; i < forms.length; i++) {
            forms[i].addEventListener('submit', function (e) {
                e.preventDefault();
                var xhr = new XMLHttpRequest();
                xhr.open('POST', this.action);
                xhr.onload = function () {
                    if (xhr.responseText.trim() === '') window.location = <%= HttpUtility.JavaScriptStringEncode(Url.IsLocalUrl(Request["ReturnUrl"]) ? Request["ReturnUrl"] : Url.Content("~/"), true) %>;
                    else document.getElementById('login-result').innerHTML = xhr.responseText;
                };
                xhr.send(new FormData(this));
            });
        }
    </script>
    <% } %>
</asp:Content>
