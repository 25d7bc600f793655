<%@ Control Language="C#" Inherits="Pulse.Web.UI.Views.Reports.MostCommentedAccountsReportResults" %>
<% Html.RenderPartial("Accounts"); %>