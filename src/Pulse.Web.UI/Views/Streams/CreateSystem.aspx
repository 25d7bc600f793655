<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Create a system</h1>
    <form method="post" action="<%= Url.Content("~/services/systems") %>">
        <p><label>Name <input type="text" name="Name" /></label></p>
        <% Html.RenderPartial("DomainSecurity"); %>
        <% Html.RenderPartial("AccessEditor"); %>
        <p><input type="submit" value="Save" /></p>
    </form>
</asp:Content>
