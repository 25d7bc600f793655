<%@ Control Language="C#" Inherits="Pulse.Web.UI.Views.Reports.MostActiveAccountsReportResults" %>
<% Html.RenderPartial("Accounts"); %>