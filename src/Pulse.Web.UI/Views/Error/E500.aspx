<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>An error has occurred</h1>
    <p>Pulse could not complete your request. Please try again later.</p>
</asp:Content>
