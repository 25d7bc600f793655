<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- The activities of the stream PostToStreamId, chosen as Fragments.ActivitySet chooses them (or the ActivitySet model). --%>
<%
    var set = Model as ActivitySet;
    if (set == null)
    {
        var cache = Pulse.Web.Backend.Current.Activities.Cache;
        var feeds = Pulse.Web.Backend.Current.Feeds;
        var filter = ViewData["Filter"] as ActivityFilter? ?? ActivityFilter.None;
        var view = ViewData["View"] as ActivityView? ?? ActivityView.Personal;
        IFeed feed;
        AccessLevel access;
        Utility.ResolveFeed(ViewData["PostToStreamId"].ToString(), out feed, out access);
        var stream = feeds.GetStreamByFeed(feed);
        var mine = PulseContext.Current.SecurityContext.Is(feed);
        if (ViewData["ViewId"] != null)
            set = cache.ListActivitiesFromFeedView(feeds.GetFeedView((Guid)ViewData["ViewId"]), filter, TaskFilter.MyTasks, 0);
        else if (mine && view == ActivityView.Personal)
            set = cache.ListMyActivitiesFromSubscriptions(filter, QuestionsActivityView.New, TaskFilter.MyTasks, 0);
        else if (mine && view == ActivityView.TopNews)
            set = cache.ListActivitiesFromTopNews();
        else if (mine && view == ActivityView.Mentions)
            set = cache.ListActivitiesFromMentions((Account)stream, filter, TaskFilter.MyTasks, 0);
        else if (stream is ListSummary)
            set = cache.ListListActivities((ListSummary)stream, filter, QuestionsActivityView.New, TaskFilter.MyTasks, 0);
        else
            set = cache.ListFeedActivities(feeds.GetFeedFilter(feed, mine && view == ActivityView.ReadLater ? FeedType.ReadLater : FeedType.Primary), filter, QuestionsActivityView.New, TaskFilter.MyTasks, 0);
    }
%>
<ul class="activities">
<% foreach (var activity in set.Activities) { %>
    <li><b><%: activity.PostedBy.DisplayName %></b> <a href="<%= Url.Content("~/streams/" + activity.To.FeedId + "/activities/" + activity.Id) %>"><%: activity.Text ?? activity.GetType().Name %></a>
        <%: activity.PostedUtc.ToString("u") %></li>
<% } %>
</ul>
