<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server"><h1>Most commented activities</h1><% Html.RenderPartial("MostCommentedActivitiesReportResults"); %></asp:Content>
