<%@ Page Language="C#" ContentType="application/rss+xml" Inherits="System.Web.Mvc.ViewPage" %><?xml version="1.0" encoding="utf-8"?>
<% var site = PulseConfiguration.Current.GetSettings().SiteUrl;
   var activities = Pulse.Web.Backend.Current.Activities.Cache.ListMyActivitiesFromSubscriptions(ActivityFilter.All, QuestionsActivityView.New, TaskFilter.MyTasks, 0).Activities; %>
<rss version="2.0"><channel><title>Pulse: <%: PulseContext.Current.FeedContext.MyFeed.Name %></title><link><%: site %></link><description>The personal stream of <%: PulseContext.Current.FeedContext.MyFeed.Name %></description>
<% foreach (var activity in activities) { %>
<item><title><%: activity.PostedBy.DisplayName %></title><description><%: activity.Text %></description><link><%: site + "/streams/" + activity.To.FeedId + "/activities/" + activity.Id %></link><pubDate><%: activity.PostedUtc.ToString("r") %></pubDate></item>
<% } %>
</channel></rss>
