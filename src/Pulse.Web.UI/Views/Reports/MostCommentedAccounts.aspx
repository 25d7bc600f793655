<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server"><h1>Most commented people</h1><% Html.RenderPartial("MostCommentedAccountsReportResults"); %></asp:Content>
