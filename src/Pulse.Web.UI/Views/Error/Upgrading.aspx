<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Upgrading</h1>
    <p>Pulse is being upgraded. Please try again in a few minutes.</p>
</asp:Content>
