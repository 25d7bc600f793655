<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="System.Web.Mvc.ViewPage<Pulse.NotificationSet>" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Notifications</h1>
    <% Html.RenderPartial("~/Views/Fragments/NotificationSet.ascx", Model); %>
</asp:Content>
