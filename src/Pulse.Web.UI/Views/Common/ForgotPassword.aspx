<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="Pulse.Web.UI.Resources" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server"><%= Strings.ForgotYourPassword %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%= Strings.ForgotYourPassword %></h1>
    <p id="forgot-result"><%= Strings.ForgotPasswordDescription %></p>
    <form id="forgot-form" method="post" action="<%= Url.Content("~/common/forgotpassword") %>">
        <p><label><%= Strings.Username %> <input type="text" name="txtUserName" /></label></p>
        <p><button type="submit"><%= Strings.Send %></button></p>
    </form>
    <script type="text/javascript">
        // An empty answer means the e-mail is on its way; anything else is the message to show.
        document.getElementById('forgot-form').addEventListener('submit', function (e) {
            e.preventDefault();
            var form = this, xhr = new XMLHttpRequest();
            xhr.open('POST', form.action);
            xhr.onload = function () {
                if (xhr.responseText === '') form.style.display = 'none';
                document.getElementById('forgot-result').textContent = xhr.responseText || 'We have sent you an e-mail with a link to reset your password.';
            };
            xhr.send(new FormData(form));
        });
    </script>
</asp:Content>
