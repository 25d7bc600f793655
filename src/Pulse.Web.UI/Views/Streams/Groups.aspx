<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Groups</h1>
    <p><%: ViewData["RowsTotal"] %> groups</p>
    <% Html.RenderPartial("Browse", "groups"); %>
    <% Html.RenderAction("GroupSearchResults", "Fragments", new { rawUrl = Request.RawUrl }); %>
</asp:Content>
