<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Systems</h1>
    <% Html.RenderPartial("Browse", "systems"); %>
    <% Html.RenderAction("SystemSearchResults", "Fragments", new { rawUrl = Request.RawUrl }); %>
</asp:Content>
