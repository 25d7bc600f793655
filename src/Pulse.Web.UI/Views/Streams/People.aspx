<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>People</h1>
    <% Html.RenderPartial("Browse", "people"); %>
    <% Html.RenderAction("PeopleSearchResults", "Fragments", new { rawUrl = Request.RawUrl }); %>
</asp:Content>
