<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Tags</h1>
    <% Html.RenderPartial("Browse", "tags"); %>
    <% Html.RenderAction("TagSearchResults", "Fragments", new { rawUrl = Request.RawUrl }); %>
</asp:Content>
