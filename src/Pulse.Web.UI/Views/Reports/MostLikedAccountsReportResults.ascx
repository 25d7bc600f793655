<%@ Control Language="C#" Inherits="Pulse.Web.UI.Views.Reports.MostLikedAccountsReportResults" %>
<% Html.RenderPartial("Accounts"); %>