<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Create a group</h1>
    <form method="post" action="<%= Url.Content("~/services/pages") %>">
        <p><label>Name <input type="text" name="Name" /></label></p>
        <% if (ViewData["EmailPrefix"] != null) { %><p><label>E-mail <%: ViewData["EmailPrefix"] %><input type="text" name="EmailAddress" value="<%: ViewData["EmailAddress"] %>" /><%: ViewData["EmailSuffix"] %></label></p><% } %>
        <% Html.RenderPartial("AccessEditor"); %>
        <p><input type="submit" value="Save" /></p>
    </form>
</asp:Content>
