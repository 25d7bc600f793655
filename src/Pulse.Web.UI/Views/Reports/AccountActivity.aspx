<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server"><h1>Account activity</h1><% Html.RenderPartial("AccountActivityReportResults"); %></asp:Content>
