<%@ Control Language="C#" Inherits="Pulse.Web.UI.Views.Reports.MostFollowedAccountsReportResults" %>
<% Html.RenderPartial("Accounts"); %>