<%@ Control Language="C#" Inherits="Pulse.Web.UI.Views.Reports.MostActivePagesReportResults" %>
<% Html.RenderPartial("Dates"); %>
<table><tr><th>Group</th><th>Count</th></tr><% foreach (var row in (List<PageActivityStatistic>)Model) { %>
<tr><td><%: row.Name %></td><td><%: row.Count %></td></tr><% } %></table>
