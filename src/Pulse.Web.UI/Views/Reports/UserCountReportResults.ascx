<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% Html.RenderPartial("Dates"); %>
<table><tr><th>Date</th><th>Count</th></tr><% foreach (var row in (List<UserCountStatistic>)Model) { %>
<tr><td><%: ReportsController.ToPeriodDateString(row.Period, (ReportPeriod)ViewData["ReportPeriod"]) %></td><td><%: row.Count %></td></tr><% } %></table>
