<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Create a feed of <%: ((SystemAccount)Model).DisplayName %></h1>
    <form method="post" action="<%= Url.Content("~/services/systems/" + ((SystemAccount)Model).Id + "/feeds") %>">
        <p><label>Name <input type="text" name="Name" /></label></p>
        <% Html.RenderPartial("AccessEditor"); %>
        <p><input type="submit" value="Save" /></p>
    </form>
</asp:Content>
