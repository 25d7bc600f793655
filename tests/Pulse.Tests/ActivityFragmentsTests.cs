/*
 * Integration tests for the /Fragments/ endpoints of a running site that the shared Site fixture
 * provides. Each test creates users with random name suffixes and writes feeds, access rows,
 * subscriptions, mentions and activities straight into the database through add. It then signs in
 * over HTTP, fetches fragments and checks status codes, HTML snippets and Set-Cookie headers.
 * Because the activity texts are chosen to be unique, the order that shown reports can be compared
 * against the PostedUtc order set up through minutesAgo.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Pulse.Data;
using Xunit;

namespace Pulse.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another with a single Site instance. That
    /// keeps the configuration switching in signIn and the global Setting row in
    /// TasksFilesImagesAndVideos from overlapping across tests.
    /// </summary>
    [Collection("Site")]
    public class ActivityFragmentsTests
    {
        private static readonly Guid group = DatabaseConstants.EntityTypes.Group, allUsers = DatabaseConstants.GroupIds.AllUsers;
        private readonly Site site;

        public ActivityFragmentsTests(Site site)
        {
            this.site = site;
        }

        private class User
        {
            public Guid Id, Feed;
            public string Name;
        }

        /// <summary>
        /// The six hex characters taken from a new Guid keep user names unique within the shared
        /// database. The FeedAccess row gives the Employees group Contribute on the new user's
        /// feed.
        /// </summary>
        private User user(string name, bool employee = true)
        {
            var user = new User { Name = name + Guid.NewGuid().ToString("N").Substring(0, 6) };
            user.Id = site.CreateUser(user.Name, "pw", employee);
            user.Feed = site.FeedOf(user.Id);
            add("FeedAccess", user.Feed, DatabaseConstants.GroupIds.Employees, (int)AccessLevel.Contribute);
            return user;
        }

        /// <summary>
        /// Client access is switched on only for the sign-in itself. The finally block restores a
        /// configuration that still has SiteUrl, even if SignIn throws, and FileLink later builds
        /// its public URL from that SiteUrl.
        /// </summary>
        private HttpClient signIn(User user)
        {
            site.ConfigureWith("\"EnableClientAccess\":true,\"SiteUrl\":\"http://pulse.example\"");
            try
            {
                return site.SignIn(user.Name, "pw");
            }
            finally
            {
                site.ConfigureWith("\"SiteUrl\":\"http://pulse.example\"");
            }
        }

        private void add(string table, params object[] values)
        {
            // Each value becomes a numbered parameter, so add("Subscription (AccountId, FeedId)",
            // a, b) runs "INSERT INTO Subscription (AccountId, FeedId) VALUES (@p0, @p1)". Without
            // a column list, the values must follow the table's own column order, and nulls are
            // passed as parameters like any other value.
            site.Database.Execute("INSERT INTO " + table + " VALUES (" + string.Join(", ", values.Select((value, i) => "@p" + i)) + ")", values);
        }

        /// <summary>
        /// The Feed row's last column is left null, and only the given principal gets Contribute
        /// access.
        /// </summary>
        private Guid feed(string name, Guid entityType, Guid principal)
        {
            var feedId = Guid.NewGuid();
            add("Feed", feedId, name, entityType, null);
            add("FeedAccess", feedId, principal, (int)AccessLevel.Contribute);
            return feedId;
        }

        /// <summary>
        /// A tag feed is open to all users and gets a List row whose name has the feed id appended,
        /// so repeated names stay distinct.
        /// </summary>
        private Guid tagFeed(string name)
        {
            var feedId = feed(name, DatabaseConstants.EntityTypes.Tag, allUsers);
            add("List", Guid.NewGuid(), feedId, name + feedId, null);
            return feedId;
        }

        /// <summary>
        /// PostedUtc is set minutesAgo before now, which fixes the order that the sets show. The
        /// column and value pair fills one extra column, such as FileId, ImageId or ReferencedId,
        /// and by default sets LinkUrl to null.
        /// </summary>
        private Guid post(Guid feedId, User by, string text, string type = "Status", Guid? parent = null, double minutesAgo = 0, string column = "LinkUrl", object value = null)
        {
            var id = Guid.NewGuid();
            add("Activity (Id, Type, FeedId, PostedById, PostedUtc, Text, ParentId, " + column + ")", id, type, feedId, by.Id, DateTime.UtcNow.AddMinutes(-minutesAgo), text, parent, value);
            return id;
        }

        /// <summary>
        /// The call blocks on .Result, so each request finishes before the test goes on.
        /// </summary>
        private static HttpResponseMessage send(HttpClient client, string url)
        {
            return client.GetAsync("/Fragments/" + url).Result;
        }

        private static string get(HttpClient client, string url)
        {
            var response = send(client, url);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        private static void notFound(HttpClient client, string url)
        {
            Assert.Equal(HttpStatusCode.NotFound, send(client, url).StatusCode);
        }

        private static string set(HttpClient client, object query)
        {
            return get(client, "ActivitySet?streamId=" + query);
        }

        /// <summary>The texts of the activities in the set, in order.</summary>
        private static string shown(HttpClient client, object query)
        {
            // This collects the link text of each anchor whose href contains /activities/, in page
            // order. For example, "hi me followed mine" means newest first.
            return string.Join(" ", Regex.Matches(set(client, query), "/activities/[^\"]+\">([^<]+)</a>").Cast<Match>().Select(match => match.Groups[1].Value));
        }

        private static string cookies(HttpResponseMessage response)
        {
            // With no Set-Cookie header the result is an empty string, so DoesNotContain still
            // works.
            return response.Headers.Contains("Set-Cookie") ? string.Join(" ", response.Headers.GetValues("Set-Cookie")) : "";
        }

        [Fact]
        public void ActivitySetOfOnesOwnStreamFollowsTheView()
        {
            User me = user("own"), other = user("followed");
            Guid readLater = Guid.NewGuid(), team = feed("team", group, me.Id);
            add("Subscription (AccountId, FeedId)", me.Id, other.Feed);
            var mine = post(me.Feed, me, "mine", minutesAgo: 3);
            post(other.Feed, other, "followed", minutesAgo: 2);
            add("Mention", post(other.Feed, other, "hi me", minutesAgo: 1), me.Feed);
            post(team, me, "in team");
            add("FeedFilter", readLater, me.Feed, 1);
            add("FeedFilterActivity", readLater, mine);
            var client = signIn(me);
            Func<string, string> view = name => shown(client, me.Feed + "&view=" + name);
            // Personal shows the user's own and subscribed feeds plus mentions, newest first. It
            // leaves out "in team", although that post is the newest, because the team feed has no
            // subscription.
            Assert.Equal("hi me followed mine", view("Personal"));
            Assert.Equal("mine", view("ReadLater"));
            Assert.Equal("mine", view("Timeline"));
            Assert.Equal("hi me", view("Mentions"));
            // Author gathers the user's own posts across feeds, including the team feed that
            // Personal leaves out.
            Assert.Equal("in team mine", view("Author"));
            Assert.Contains("in team", view("TopNews"));
            // Selecting Mentions stores it as lastView in a cookie, while Author sets no such
            // cookie.
            Assert.Contains("lastView=Mentions", cookies(send(client, "ActivitySet?streamId=" + me.Feed + "&view=Mentions")));
            Assert.DoesNotContain("lastView", cookies(send(client, "ActivitySet?streamId=" + me.Feed + "&view=Author")));
        }

        [Fact]
        public void ActivitySetOfOtherStreams()
        {
            User me = user("visitor"), other = user("author");
            Guid closed = feed("closed", group, me.Id), team = feed("open", group, allUsers);
            Guid topic = tagFeed("topic"), view = Guid.NewGuid();
            add("FeedView (Id, AccountId, Name)", view, me.Id, "Open only");
            add("FeedViewFeed", view, team);
            post(other.Feed, other, "on his stream");
            post(team, other, "in open");
            add("Mention", post(closed, me, "tagged"), topic);
            // These two follow notices have no text and point at the visitor through ReferencedId.
            for (int i = 0; i < 2; i++)
                post(other.Feed, other, null, "AccountRelated", column: "ReferencedId", value: me.Id);
            var client = signIn(me);
            Assert.Equal("on his stream", shown(client, other.Feed));
            // The two AccountRelated rows must render as exactly one "X follows Y" line.
            Assert.Single(Regex.Matches(set(client, other.Feed), other.Name + " follows " + me.Name + "<"));
            Assert.Equal("in open on his stream", shown(client, other.Feed + "&view=Author"));
            Assert.Equal("tagged", shown(client, topic));
            // A custom view on one's own stream shows only the feeds listed in FeedViewFeed, so
            // here only the open team feed.
            Assert.Equal("in open", shown(client, me.Feed + "&viewId=" + view));
            Assert.Contains("closed is not public", set(client, closed));
            var open = set(client, team);
            Assert.DoesNotContain("is not public", open);
            // A feed open to all users gets no "not public" notice and links to the membership
            // fragment.
            Assert.Contains("/Fragments/activitylistmembership", open);
        }

        [Fact]
        public void ActivitySetFiltersAndPages()
        {
            var me = user("filters");
            // file 0 is the newest and file 20 the oldest, being 20 minutes old.
            for (int i = 0; i < 21; i++)
                post(me.Feed, me, "file " + i, "ShareFile", minutesAgo: i, column: "FileId", value: Guid.NewGuid());
            post(me.Feed, me, "a picture", "ShareImage", column: "ImageId", value: Guid.NewGuid());
            post(me.Feed, me, "a task", "Task");
            var client = signIn(me);
            var stream = me.Feed + "&view=Timeline&filter=";
            var files = set(client, stream + "Files");
            Assert.Contains("<th>", files);
            // The "more" link of the first page ends in previousKey=20. Following it returns the
            // 21st and oldest share, file 20, as a continuation without the table header.
            var next = get(client, Regex.Match(files, "class=\"more\" href=\"/Fragments/([^\"]+previousKey=20)\"").Groups[1].Value);
            Assert.Contains("file 20", next);
            Assert.DoesNotContain("<th>", next);
            Assert.Contains("/images/", set(client, stream + "Images"));
            var tasks = send(client, "ActivitySet?streamId=" + stream + "Tasks");
            // With no order or task filter given, the Tasks filter sets the DueDate order and the
            // MyTasks filter, in that cookie order.
            Assert.Matches("activityOrder=DueDate.*taskFilter=MyTasks", cookies(tasks));
            Assert.Contains("MyTasks, by DueDate", tasks.Content.ReadAsStringAsync().Result);
            Assert.Contains("by RecentActivities", set(client, stream + "Tasks&order=RecentActivities"));
        }

        [Fact]
        public void PersonalTasksLinkToTheirStreamAndKeepTheView()
        {
            User me = user("lead"), other = user("member");
            add("Subscription (AccountId, FeedId)", me.Id, other.Feed);
            var task = post(other.Feed, other, "review", "Task");
            var tasks = set(signIn(me), me.Feed + "&view=Personal&filter=Tasks");
            // The edit link of a task seen through Personal points at the stream it was posted in,
            // not at the viewer's feed.
            Assert.Contains("/Fragments/edit/" + other.Feed + "?activityId=" + task, tasks);
            // Links in the set carry the current view and filter onward, with viewId left empty.
            Assert.Contains("view=Personal&viewId=&filter=Tasks", tasks);
        }

        [Fact]
        public void RecentActivitySetCountCountsWhatIsNewer()
        {
            User me = user("counter"), other = user("poster"), customer = user("customer", false);
            Guid team = feed("count team", group, DatabaseConstants.GroupIds.Employees), view = Guid.NewGuid();
            var topic = tagFeed("count");
            add("FeedView (Id, AccountId, Name)", view, me.Id, "Team");
            add("FeedViewFeed", view, team);
            add("Subscription (AccountId, FeedId)", me.Id, team);
            add("FeedAccess", other.Feed, allUsers, (int)AccessLevel.View);
            // "old" is posted before the since key is read, so no count below includes it.
            post(team, other, "old", minutesAgo: 10);
            var client = signIn(me);
            var since = Regex.Match(set(client, me.Feed + "&view=Personal"), "data-since-key=\"(\\d+)\"").Groups[1].Value;
            add("Mention", post(team, other, "new"), me.Feed);
            add("Mention", post(other.Feed, other, "new tagged"), topic);
            Func<string, string> count = query => get(client, "RecentActivitySetCount?sinceKey=" + since + "&streamId=" + query);
            // Without a streamId the count is 0, even from key 0.
            Assert.Equal("0", get(client, "RecentActivitySetCount?sinceKey=0"));
            // Only "new" counts here, because the viewer has no subscription to the poster's feed
            // that holds "new tagged".
            Assert.Equal("1", count(me.Feed + "&view=Personal"));
            Assert.Equal("1", count(me.Feed + "&viewId=" + view));
            Assert.Equal("1", count(topic.ToString()));
            Assert.Equal("1", count(team + "&feedId=" + team));
            Assert.Equal("1", count(me.Feed + "&view=Mentions"));
            Assert.Equal("1", count(other.Feed.ToString()));
            // Timeline counts only the viewer's own posts, and the viewer has posted none.
            Assert.Equal("0", count(me.Feed + "&view=Timeline"));
            // The poster's feed is open to all users with View, yet a customer who is not an
            // employee must count 0 there, even from key 0.
            Assert.Equal("0", get(signIn(customer), "RecentActivitySetCount?sinceKey=0&streamId=" + other.Feed));
        }

        [Fact]
        public void ActivityShowsItsCommentsLikesAndShares()
        {
            User me = user("liker"), other = user("sharer");
            // 200 minutes is 3 hours 20 minutes, which is expected to show as "3 Hours ago".
            var status = post(me.Feed, me, "status", minutesAgo: 200);
            // Comment ages in minutes: 100 days, 3 days, 10 minutes and now. Only comment 0 is
            // posted by the viewer.
            var ages = new[] { 60 * 24 * 100, 60 * 24 * 3, 10, 0 };
            var comment = Guid.Empty;
            for (int i = 0; i < 4; i++)
                comment = post(me.Feed, i == 0 ? me : other, "comment " + i, "Comment", status, ages[i]);
            post(me.Feed, me, null, "Like", status);
            post(me.Feed, other, null, "Share", status);
            var client = signIn(me);
            var html = get(client, "Activity?activityId=" + status);
            Assert.Contains("3 Hours ago", html);
            // The viewer's own Like turns the link into "Unlike". Only the three newest comments
            // are shown, behind an "All 4 comments" link.
            Assert.Matches(">Unlike</a>[\\s\\S]*>Comment</a>[\\s\\S]*1 like this[\\s\\S]*Shared by " + other.Name + "[\\s\\S]*All 4 comments", html);
            Assert.Matches("comment 1 3 Days ago[\\s\\S]*comment 2 10 Minutes ago[\\s\\S]*comment 3 Just now", html);
            Assert.DoesNotContain("comment 0", html);
            var all = get(client, "Comments?showAll=true&activityId=" + status);
            // With showAll, the 100-day-old comment shows a local date in MM/dd/yyyy form instead
            // of a relative age.
            Assert.Contains("comment 0 " + DateTime.UtcNow.AddDays(-100).ToLocalTime().ToString("MM/dd/yyyy"), all);
            Assert.Contains("Delete", all);
            Assert.DoesNotContain("Delete", get(client, "Comments?showAll=true&hideActivityDelete=true&activityId=" + status));
            Assert.Contains(me.Name, get(client, "Likes?activityId=" + status));
            Assert.Contains("id=\"x-like-", get(client, "LikeLink?prefix=x-&activityId=" + status));
            Assert.Contains("comment 3", get(client, "Comment?commentId=" + comment));
            // A comment id is not accepted as an answer id, and a status id is not accepted as a
            // comment id. Both give 404.
            notFound(client, "Answer?answerId=" + comment);
            notFound(client, "Comment?commentId=" + status);
        }

        [Fact]
        public void TasksFilesImagesAndVideos()
        {
            User me = user("editor"), other = user("elsewhere");
            Guid data = Guid.NewGuid(), linked = Guid.NewGuid(), video = Guid.NewGuid(), thumb = Guid.NewGuid();
            add("File (Id, FileName)", data, "plan.pdf");
            add("File (Id, FileName, Url)", linked, "spec.docx", "http://docs.example/spec");
            add("File (Id, FileName, ThumbImageId)", video, "clip.mp4", thumb);
            var version = "FileVersion (FileId, Version, FileName, CreatedUtc, ProcessingStatus, ProcessingStatusText, CdnId, Data, Size)";
            // Version 0 is 200 days old and version 1 is current and has a CdnId.
            add(version, data, 0, "plan-0.pdf", DateTime.UtcNow.AddDays(-200), 0, null, null, new byte[0], 0);
            add(version, data, 1, "plan.pdf", DateTime.UtcNow, 0, null, Guid.NewGuid(), new byte[0], 0);
            // The video's only version has processing status 1 and the text "Encoding", which the
            // Video fragment shows until the text is cleared.
            add(version, video, 0, "clip.mp4", DateTime.UtcNow, 1, "Encoding", null, new byte[0], 0);
            Guid task = post(me.Feed, me, "do it", "Task"), share = post(me.Feed, me, "plan", "ShareFile", column: "FileId", value: data);
            Guid link = post(me.Feed, me, "spec", "ShareFile", column: "FileId", value: linked), image = post(me.Feed, me, "photo", "ShareImage", column: "ImageId", value: thumb);
            var client = signIn(me);
            Assert.Contains("Edit</a>", get(client, "Task?activityId=" + task + "&streamId=" + me.Feed));
            // The literal "task" in place of a Guid gives an empty edit form.
            Assert.Contains("<textarea name=\"text\"></textarea>", get(client, "Edit/" + me.Feed + "?activityId=task"));
            Assert.Contains(">do it</textarea>", get(client, "Edit/" + me.Feed + "?activityId=" + task));
            var edit = get(client, "Edit/" + me.Feed + "?activityId=" + share);
            Assert.Contains("name=\"fileId\" value=\"" + data, edit);
            // File versions are listed newest first.
            Assert.True(edit.IndexOf("Version 1: plan.pdf") < edit.IndexOf("Version 0: plan-0.pdf"));
            // A file that only has an external Url shows no version list.
            Assert.DoesNotContain("Version", get(client, "Edit/" + me.Feed + "?activityId=" + link));
            // An activity asked for under a stream it was not posted in gives 404.
            notFound(client, "Edit/" + other.Feed + "?activityId=" + share);
            notFound(client, "Task?activityId=" + task + "&streamId=" + other.Feed);
            Assert.Contains("plan-0.pdf", get(client, "FileVersions?activityId=" + share));
            // A file with a Url links straight to that Url.
            Assert.Contains("href=\"http://docs.example/spec\"", get(client, "FileLink?streamId=" + me.Feed + "&fileId=" + linked));
            var file = get(client, "FileLink?streamId=" + me.Feed + "&fileId=" + data);
            // A stored file links to a public stream URL under the SiteUrl configured in signIn.
            Assert.Contains("http://pulse.example/services/public/streams/" + me.Feed + "/files/" + data, file);
            Assert.Contains("data-cdn=\"False\" data-from-cdn=\"False\"", file);
            // A CdnConfigs setting for documents switches data-cdn to True while data-from-cdn
            // stays False. The row is deleted again right after, so other tests do not see it.
            site.Database.Execute("INSERT INTO Setting VALUES ('CdnConfigs', '[{\"Id\":\"x\",\"ForDocument\":true}]')");
            Assert.Contains("data-cdn=\"True\" data-from-cdn=\"False\"", get(client, "FileLink?streamId=" + me.Feed + "&fileId=" + data));
            site.Database.Execute("DELETE FROM Setting WHERE Name = 'CdnConfigs'");
            var videoUrl = "Video?postedBy=" + me.Id + "&activityId=" + image + "&videoId=" + video + "&streamId=" + me.Feed;
            Assert.Contains("<p>Encoding</p>", get(client, videoUrl));
            site.Database.Execute("UPDATE FileVersion SET ProcessingStatusText = NULL WHERE FileId = @p0", video);
            Assert.Contains("/images/" + thumb + "?size=200", get(client, videoUrl));
            // Only with loadVideo=true is the video element itself rendered.
            Assert.Contains("/videos/" + video + "\" controls autoplay", get(client, videoUrl + "&loadVideo=true"));
            Assert.Contains("/images/" + thumb, get(client, "ImageDisplay?activityId=" + image));
            Assert.Contains("data-navigating=\"true\"", get(client, "PhotoDisplay?isNavigating=true&activityId=" + image));
            Assert.Contains("value=\"Share\"", get(client, "ShareActivity?activityId=" + image));
            add("Mention", image, tagFeed("pictures"));
            Assert.Contains(">pictures", get(client, "ActivityListMembership?activityId=" + image));
            Assert.Contains("crm-fields", get(client, "CrmFieldList"));
            Assert.Equal("", get(client, "Index").Trim());
        }

        [Fact]
        public void GetOembedUrlEmbedsKnownVideoPages()
        {
            // No user is signed in here. A maximum width of 320 gives a height of 180, which is
            // 320 × 9 / 16.
            Func<string, string> embed = url => get(site.Client, "GetOembedUrl?maxWidth=320&videoUrl=" + Uri.EscapeDataString(url));
            Assert.Equal("<iframe width=\"320\" height=\"180\" src=\"https://www.youtube.com/embed/a1_b\" frameborder=\"0\" allowfullscreen></iframe>", embed("https://www.youtube.com/watch?feature=x&v=a1_b"));
            // Watch URLs with v after other parameters, youtu.be short links and Vimeo pages all
            // map to player embeds. Any other page gives an empty answer.
            Assert.Contains("src=\"https://www.youtube.com/embed/a1_b\"", embed("http://youtu.be/a1_b"));
            Assert.Contains("src=\"https://player.vimeo.com/video/42\"", embed("https://vimeo.com/42"));
            Assert.Equal("", embed("http://example.com/video"));
        }
    }
}
