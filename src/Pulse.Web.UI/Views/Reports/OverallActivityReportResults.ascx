<%@ Control Language="C#" Inherits="Pulse.Web.UI.Views.Reports.OverallActivityReportResults" %>
<%@ Register Assembly="Pulse.Stubs" Namespace="System.Web.UI.DataVisualization.Charting" TagPrefix="asp" %>
<% Html.RenderPartial("Dates"); SystemActivityChart.DataSource = Model; SystemActivityChart.DataBind(); %>
<asp:Chart ID="SystemActivityChart" runat="server" Width="600" Height="250"><Series><asp:Series Name="Activity" XValueMember="Period" YValueMembers="Count" /></Series></asp:Chart>
<table><tr><th>Date</th><th>Count</th></tr><% foreach (var row in (List<SystemActivityStatistic>)Model) { %>
<tr><td><%: ReportsController.ToPeriodDateString(row.Period, (ReportPeriod)ViewData["ReportPeriod"]) %></td><td><%: row.Count %></td></tr><% } %></table>
