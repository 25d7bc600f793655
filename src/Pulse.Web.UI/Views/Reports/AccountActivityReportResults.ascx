<%@ Control Language="C#" Inherits="Pulse.Web.UI.Views.Reports.AccountActivityReportResults" %>
<h2><%: ViewData["AccountName"] %></h2><% Html.RenderPartial("Dates"); %>
<table><tr><th>Date</th><th>Count</th></tr><% foreach (var row in (List<AccountActivityStatistic>)Model) { %>
<tr><td><%: ReportsController.ToPeriodDateString(row.Period, (ReportPeriod)ViewData["ReportPeriod"]) %></td><td><%: row.Count %></td></tr><% } %></table>
