<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% Html.RenderPartial("Dates"); %>
<table><tr><th>Date</th><th>Total (KB)</th><th>Files (KB)</th><th>Images (KB)</th></tr><% foreach (var row in (List<StorageUsage>)Model) { %>
<tr><td><%: row.Period.ToShortDateString() %></td><td><%: row.FileSize + row.ImageSize %></td><td><%: row.FileSize %></td><td><%: row.ImageSize %></td></tr><% } %></table>
