<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Page not found</h1>
    <p>The page you asked for does not exist or has been removed.</p>
</asp:Content>
