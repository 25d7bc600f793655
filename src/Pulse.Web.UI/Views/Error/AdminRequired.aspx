<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Administrator required</h1>
    <p>Only a Pulse administrator can do this.</p>
</asp:Content>
