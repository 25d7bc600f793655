<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Pulse.ShareFileActivity>" %>
<ul class="versions">
<% foreach (var version in (IEnumerable<Pulse.Backend.FileVersionRecord>)ViewData["Versions"]) { %>
    <li>Version <%: version.Version %>: <%: version.FileName %> <% Html.RenderAction("RelativeTime", "Fragments", new { timeUtc = version.CreatedUtc }); %></li>
<% } %>
</ul>
