<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="Pulse.Web.UI.Resources" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <div id="reset-result"></div>
    <form id="reset-form" method="post">
        <p><label><%= Strings.Password %> <input type="password" name="txtPassword" /></label></p>
        <p><label><%= Strings.Password %> <input type="password" name="txtPasswordConfirm" /></label></p>
        <p><button type="submit"><%= Strings.Save %></button></p>
    </form>
    <script type="text/javascript">
        // Posts back to this url (it keeps the Ticket); an empty answer means the password is changed.
        document.getElementById('reset-form').addEventListener('submit', function (e) {
            e.preventDefault();
            var xhr = new XMLHttpRequest();
            xhr.open('POST', window.location.href);
            xhr.onload = function () {
                if (xhr.responseText === '') window.location = '<%= Url.Content("~/Login") %>';
                else document.getElementById('reset-result').innerHTML = xhr.responseText;
            };
            xhr.send(new FormData(this));
        });
    </script>
</asp:Content>
