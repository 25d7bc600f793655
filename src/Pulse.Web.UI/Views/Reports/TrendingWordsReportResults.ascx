<%@ Control Language="C#" Inherits="Pulse.Web.UI.Views.Reports.TrendingWordsReportResults" %>
<% Html.RenderPartial("Dates"); %>
<table><tr><th>Date</th><th>Words</th></tr><% foreach (var day in ((List<WordStatistic>)Model).GroupBy(row => row.Period)) { %>
<tr><td><%: day.Key.ToShortDateString() %></td><td><%: string.Join(", ", day.Select(row => row.Word)) %></td></tr><% } %></table>
