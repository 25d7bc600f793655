<%@ Page Language="C#" MasterPageFile="~/Views/Shared/ThreeColumn.master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% Html.RenderPartial("ActivityDetail", ViewData["Activity"]); %>
</asp:Content>
