<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Not signed in</h1>
    <p>You need to sign in to see this page. <a href="<%= Url.Content("~/Login") %>">Sign in</a></p>
</asp:Content>
