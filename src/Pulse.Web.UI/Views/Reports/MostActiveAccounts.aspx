<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server"><h1>Most active people</h1><% Html.RenderPartial("MostActiveAccountsReportResults"); %></asp:Content>
