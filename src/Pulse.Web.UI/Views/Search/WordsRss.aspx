<%@ Page Language="C#" ContentType="application/rss+xml" Inherits="System.Web.Mvc.ViewPage<ActivitySet>" %><?xml version="1.0" encoding="utf-8"?>
<% var site = ((Settings)ViewData["Settings"]).SiteUrl; %>
<rss version="2.0"><channel><title>Pulse: <%: ViewData["SearchText"] %></title><link><%: site %></link><description>Activities with <%: ViewData["SearchText"] %></description>
<% foreach (var activity in Model == null ? new List<Activity>() : Model.Activities) { %>
<item><title><%: activity.PostedBy.DisplayName %></title><description><%: activity.Text %></description><link><%: site + "/streams/" + activity.To.FeedId + "/activities/" + activity.Id %></link><pubDate><%: activity.PostedUtc.ToString("r") %></pubDate></item>
<% } %>
</channel></rss>
