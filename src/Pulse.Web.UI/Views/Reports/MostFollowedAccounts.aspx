<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server"><h1>Most followed people</h1><% Html.RenderPartial("MostFollowedAccountsReportResults"); %></asp:Content>
