<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<% var reportName = System.Text.RegularExpressions.Regex.Replace((string)ViewContext.RouteData.Values["action"], "ReportResults", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
   var separator = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
   string start = ((string)ViewData["StartDate"] ?? "").Replace(separator, "/"), end = ((string)ViewData["EndDate"] ?? "").Replace(separator, "/"); %>
<% if (start != "") { %><form action="<%= Url.Action(reportName + "ReportResults") %>"><input type="hidden" name="accountId" value="<%= ViewData["AccountFeedId"] %>" />
<input name="startDate" value="<%= start %>" /> - <input name="endDate" value="<%= end %>" /> <input type="submit" value="Show" /></form><% } %>
<a href="<%= Url.Action(reportName + "Export", new { accountId = ViewData["AccountId"], startDate = start, endDate = end, ajax = "true" }) %>">Export</a>
