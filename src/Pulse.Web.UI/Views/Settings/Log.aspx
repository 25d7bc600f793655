<%@ Page Language="C#" MasterPageFile="~/Views/Shared/FullWidth.master" Inherits="Pulse.Web.UI.HashViewPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var lines = (List<Pulse.Backend.LogEntry>)ViewData["logLines"];
       int page = (int)ViewData["logPage"], pageLength = (int)ViewData["logPageLength"], eventType = (int)ViewData["eventType"];
       var phrase = (string)ViewData["phrase"];
       Func<int, string> pageUrl = x => Url.Content("~/Settings/Log") + "?page=" + x + "&phrase=" + Url.Encode(phrase) + "&type=" + (eventType == 0 ? "" : eventType.ToString()); %>
    <h1>Log</h1>
    <form method="get" action="<%= Url.Content("~/Settings/Log") %>">
        <input type="text" name="phrase" value="<%: phrase %>" />
        <select name="type">
            <option value="">All events</option>
            <% foreach (var type in new[] { System.Diagnostics.TraceEventType.Critical, System.Diagnostics.TraceEventType.Error, System.Diagnostics.TraceEventType.Warning, System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventType.Verbose }) { %>
            <option value="<%= (int)type %>" <%= (int)type == eventType ? "selected=\"selected\"" : "" %>><%= type %></option>
            <% } %>
        </select>
        <input type="submit" value="Find" />
    </form>
    <% if (lines.Count == 0) { %><p>No log entries.</p><% } %>
    <table>
        <% foreach (var line in lines) { %>
        <tr class="log-entry"><td><%: line.TimeUtc.ToString("yyyy-MM-dd HH:mm:ss") %></td><td><%: line.EventType %></td><td><%: line.EventId %></td><td><pre><%: line.Message %></pre></td></tr>
        <% } %>
    </table>
    <p>
        <% if (page > 0) { %><a href="<%: pageUrl(page - 1) %>">Newer</a><% } %>
        <% if (lines.Count == pageLength) { %><a href="<%: pageUrl(page + 1) %>">Older</a><% } %>
    </p>
</asp:Content>
