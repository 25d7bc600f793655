<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server"><h1>Most commented file shares</h1><% Html.RenderPartial("MostCommentedFileSharesReportResults"); %></asp:Content>
