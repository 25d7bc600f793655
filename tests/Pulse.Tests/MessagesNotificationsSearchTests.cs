/*
 * Tests the conversations, notifications and search pages of the running site. Fixtures are
 * written straight into the database through add, which turns a table and a value list into a
 * parameterized INSERT. user, stream, post and notify build accounts, feeds, activities and
 * notifications on top of it. Pages are fetched with send, get and refused, which add the ajax
 * flag where needed and check the status or the login page. The constructor turns on client access
 * for every test and Dispose resets it, while unique names keep tests that share the database
 * apart.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Pulse.Backend;
using Pulse.Data;
using Xunit;
using Types = Pulse.Data.DatabaseConstants.EntityTypes;

namespace Pulse.Tests
{
    [Collection("Site")]
    public class MessagesNotificationsSearchTests : IDisposable
    {
        private readonly Site site;

        public MessagesNotificationsSearchTests(Site site)
        {
            this.site = site;
            site.ConfigureWith("\"EnableClientAccess\":true");
        }

        public void Dispose()
        {
            site.Configure(Site.Builtin);
        }

        private static string unique(string name)
        {
            return name + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private Guid user(string name, bool employee = true)
        {
            return site.CreateUser(name, "pw", employee);
        }

        private Guid stream(Guid type, string name, bool open = true)
        {
            var feedId = Guid.NewGuid();
            add("Feed (FeedId, Name, EntityTypeId)", feedId, name, type);
            // The feed's entity row goes to List for tags, Account for system streams and Page
            // otherwise, each pointing at the new feed.
            add(type == Types.Tag ? "List (Id, FeedId, Name)" : type == Types.System ? "Account (AccountId, FeedId, DisplayName)" : "Page (Id, FeedId, Name)", Guid.NewGuid(), feedId, name);
            // Only open streams get an access row for all users; closed ones get none.
            if (open)
                add("FeedAccess", feedId, DatabaseConstants.GroupIds.AllUsers, 3);
            return feedId;
        }

        private HttpClient signIn(string name)
        {
            return site.SignIn(name, "pw");
        }

        private void add(string table, params object[] values)
        {
            // Builds the placeholders from the value count: add("FeedAccess", a, b, 3) runs INSERT
            // INTO FeedAccess VALUES (@p0, @p1, @p2). The table text, with any column list, is
            // pasted in as given.
            site.Database.Execute("INSERT INTO " + table + " VALUES (" + string.Join(", ", values.Select((value, i) => "@p" + i)) + ")", values);
        }

        private void post(Guid feedId, Guid by, string type, string text, string file = null)
        {
            // Every activity gets a new FileId, even when it carries no file; the file name then
            // stays null.
            add("Activity (Id, Type, FeedId, PostedById, PostedUtc, Text, FileId, FileName)", Guid.NewGuid(), type, feedId, by, DateTime.UtcNow, text, Guid.NewGuid(), file);
        }

        private Guid notify(Guid accountId, string text)
        {
            var id = Guid.NewGuid();
            add("Notification (Id, AccountId, Type, Text, Url, CreatedUtc)", id, accountId, 0, text, "streams/my/messages", DateTime.UtcNow);
            return id;
        }

        private static HttpResponseMessage send(HttpClient client, string url)
        {
            // Adds ajax=true except for /F fragment URLs and RSS. /streams/my/messages gets
            // ?ajax=true, and a URL that already has a query gets &ajax=true.
            return client.GetAsync(url + (url.StartsWith("/F") || url.Contains("Rss") ? "" : (url.Contains("?") ? "&" : "?") + "ajax=true")).Result;
        }

        private static string get(HttpClient client, string url)
        {
            var response = send(client, url);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        private void refused(HttpClient client, string url)
        {
            var response = send(client ?? site.NewClient(), url);
            // Without a client, an anonymous one is used and must land on a page containing Login.
            // A signed-in client must get 403. The URL labels any failure.
            Assert.True(client == null ? response.Content.ReadAsStringAsync().Result.Contains("Login") : response.StatusCode == HttpStatusCode.Forbidden, url);
        }

        [Fact]
        public void ConversationsAndMessages()
        {
            string ann = unique("ann"), bob = unique("bob");
            Guid annId = user(ann), bobId = user(bob), conversation = Guid.NewGuid();
            // A third user, whose name starts with the first user's name, is not a member and must
            // not be able to open the conversation.
            user(ann + "x");
            foreach (var member in new[] { annId, bobId })
                add("ConversationMember (ConversationId, AccountId)", conversation, member);
            // Two messages come from the second user and one from the first, so the first user
            // sees 2 unread and the second sees 1.
            foreach (var message in new[] { "Hi", "Lunch?", "from ann" })
                add("DirectMessage (ConversationId, PostedById, PostedUtc, Text)", conversation, message == "from ann" ? annId : bobId, DateTime.UtcNow, message);
            var client = signIn(ann);
            var html = get(client, "/streams/my/messages");
            Assert.True(html.Contains("Conversation with " + bob + "</a>") && html.Contains("(2 unread)"));
            html = get(client, "/streams/my/conversation?conversationId=" + conversation);
            Assert.True(html.IndexOf("Hi") < html.IndexOf("Lunch?") && html.Contains("from ann"));
            // Opening the conversation marks its messages read for the reader only.
            Assert.Contains("(0 unread)", get(client, "/streams/my/messages"));
            Assert.Contains("(1 unread)", get(signIn(bob), "/streams/my/messages"));
            Assert.NotEqual(HttpStatusCode.OK, send(signIn(ann + "x"), "/streams/my/conversation?conversationId=" + conversation).StatusCode);
            refused(null, "/streams/my/messages");
        }

        [Fact]
        public void NotificationsPageBack()
        {
            string ann = unique("nan");
            Guid annId = user(ann), first = notify(annId, "first note");
            notify(annId, "second note");
            notify(user(unique("nbo")), "not for ann");
            var client = signIn(ann);
            var html = get(client, "/streams/notifications?type=all");
            // Notifications are listed newest first, carry a nid link, and leave out other
            // accounts' notifications.
            Assert.True(html.Contains("2 unread") && html.Contains("?nid=" + first) && html.IndexOf("second note") < html.IndexOf("first note") && !html.Contains("not for ann"));
            html = get(client, "/Fragments/notificationset?sinceKey=new&pageSize=1");
            // With pageSize=1, the newest page links to the older one through previousKey. The
            // last page has no such link.
            var older = Regex.Match(html, "href=\"(/Fragments/notificationset\\?previousKey=\\d+)\"").Groups[1].Value;
            Assert.True(html.Contains("second note") && !html.Contains("first note"));
            html = get(client, older);
            Assert.True(html.Contains("first note") && !html.Contains("second note") && !html.Contains("previousKey="));
        }

        [Fact]
        public void NotificationSetIsNotModifiedWhenNothingIsNew()
        {
            string ann = unique("nsa");
            Guid annId = user(ann);
            var client = signIn(ann);
            notify(annId, "old news");
            var html = get(client, "/Fragments/notificationset?sinceKey=new");
            // Reads the data-sincekey and data-versionkey attributes that the fragment carries for
            // the next poll.
            Func<string, string> data = name => Regex.Match(html, "data-" + name + "=\"([^\"]*)\"").Groups[1].Value;
            string since = "sinceKey=" + data("sincekey"), version = "&versionKey=" + Uri.EscapeDataString(data("versionkey"));
            Func<string, HttpStatusCode> status = query => send(client, "/Fragments/notificationset?" + query).StatusCode;
            Assert.Equal(HttpStatusCode.NotModified, status(since + version));
            // Both the matching keys and no keys at all give 304, while a stale versionKey returns
            // the content again.
            Assert.Equal(HttpStatusCode.NotModified, status(""));
            Assert.Equal(HttpStatusCode.OK, status(since + "&versionKey=old"));
            notify(annId, "fresh news");
            // A new notification makes the same keys return content.
            Assert.Contains("fresh news", get(client, "/Fragments/notificationset?" + since + version));
            refused(null, "/Fragments/notificationset?sinceKey=new");
        }

        [Fact]
        public void NidMarksOwnNotificationRead()
        {
            string ann = unique("nid");
            Guid annId = user(ann), mine = notify(annId, "mine"), theirs = notify(user(unique("nio")), "theirs");
            var client = signIn(ann);
            // Visits with another account's id, an unknown id and the user's own id, then makes an
            // anonymous visit with the other account's id. Only the user's own notification ends
            // up read.
            foreach (var nid in new[] { theirs, Guid.NewGuid(), mine })
                get(client, "/streams/my/messages?nid=" + nid);
            get(site.NewClient(), "/Login?nid=" + theirs);
            Func<Guid, object> isRead = id => site.Database.Scalar("SELECT IsRead FROM Notification WHERE Id = @p0", id);
            Assert.True(isRead(mine).Equals(1L) && isRead(theirs).Equals(0L));
        }

        /// <summary>Sends in a new domain: in this one, other tests' use of System.Web replaced the configuration (mail sender).</summary>
        [Fact]
        public void SendActivityNotificationStoresAndMails()
        {
            string ann = unique("san");
            Guid annId = user(ann), activityId = Guid.NewGuid();
            // The new domain copies this domain's setup and gets the data directory and the ids
            // through SetData. sendNotification is static, so DoCallBack can run it there without
            // carrying an instance across.
            var domain = AppDomain.CreateDomain("mail", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("DataDirectory", site.DataDirectory);
            // Order: recipient, acting user, activity id, recipient's feed.
            domain.SetData("ids", new[] { annId, user(unique("sbo")), activityId, site.FeedOf(annId) });
            domain.DoCallBack(sendNotification);
            AppDomain.Unload(domain);
            Assert.Contains("uploaded a new version of plan.docx in your stream", get(signIn(ann), "/streams/notifications"));
            Assert.Contains(Directory.GetFiles(Path.Combine(site.DataDirectory, "Mail")).Select(System.IO.File.ReadAllText), mail => mail.Contains(ann + "@example.com") && mail.Contains(activityId + "?nid="));
        }

        private static void sendNotification()
        {
            var ids = (Guid[])AppDomain.CurrentDomain.GetData("ids");
            // Runs inside the other domain, so it opens its own Database on Pulse.db under
            // Database.DataDirectory and sets the current context to the acting user.
            var database = new Database("Data Source=" + Path.Combine(Database.DataDirectory, "Pulse.db"));
            var accounts = new AccountService(database);
            PulseContext.SetCurrentContext(new PulseContext(new SecurityContext(accounts.GetAccount(ids[1])), null));
            var activity = new ShareFileActivity { Id = ids[2], FileName = "plan.docx", To = new Feed { FeedId = ids[3] } };
            // The recipient owns the feed the activity is posted to. The test then expects the
            // stored notification text and a mail carrying the activity id with nid.
            new NotificationService(database).SendActivityNotification(NotificationType.NewStreamFileUpload, accounts.GetAccount(ids[0]), activity);
        }

        [Fact]
        public void GlobalAndMentionSearch()
        {
            string word = unique("qz"), ann = word + "ann";
            // The closed group gets no access row, so its question must stay out of the results.
            Guid annId = user(ann), open = stream(Types.Group, word + " team"), closed = stream(Types.Group, word + " secret", false);
            // A non-employee user is found by search but refused the search page itself.
            user(word + "cus", false);
            stream(Types.Tag, word + "tag");
            stream(Types.System, word + " crm");
            post(open, annId, "Question", "who knows " + word + "?");
            post(closed, annId, "Question", "hidden " + word + "?");
            post(open, annId, "ShareFile", null, word + ".pdf");
            var client = signIn(ann);
            var html = get(client, "/Fragments/globalsearchresults?searchText=" + word);
            foreach (var found in new[] { ann + "<", word + "cus<", word + " team", word + "tag", word + " crm", "who knows" })
                Assert.Contains(found, html);
            Assert.DoesNotContain("hidden", html);
            html = get(client, "/Fragments/mentionsearchresults?tagBox=box&searchText=@" + word);
            // Mention search takes @ plus the word and finds people, groups and file names. It
            // echoes the tagBox value back as data-tagbox.
            Assert.True(html.Contains(ann + "<") && html.Contains(word + " team") && html.Contains(word + ".pdf") && html.Contains("data-tagbox=\"box\""));
            refused(signIn(word + "cus"), "/Fragments/globalsearchresults?searchText=" + word);
        }

        [Fact]
        public void MatchResults()
        {
            string word = unique("qm"), admin = word + "adm";
            site.Database.Execute("UPDATE Account SET IsAdministrator = 1 WHERE AccountId = @p0", user(admin));
            foreach (var name in new[] { " a", " b", " c" })
                stream(Types.Group, word + name);
            stream(Types.System, word + " crm");
            stream(Types.Tag, word + "open");
            stream(Types.Tag, word + "closed", false);
            var client = signIn(admin);
            // With two groups per page and currentPage=1, group a is listed and group b is not.
            var html = get(client, "/Fragments/groupmatchresults?pagingSize=2&currentPage=1&searchText=" + word);
            Assert.True(html.Contains(word + " a") && !html.Contains(word + " b"));
            html = get(client, "/Fragments/listmatchresults?searchText=" + word);
            // List matches include only the open tag, and system matches include the system
            // stream. An ordinary user is refused the system matches.
            Assert.True(html.Contains(word + "open") && !html.Contains(word + "closed"));
            Assert.Contains(word + " crm", get(client, "/Fragments/systemmatchresults?searchText=" + word));
            user(word + "usr");
            refused(signIn(word + "usr"), "/Fragments/systemmatchresults?searchText=" + word);
        }

        [Fact]
        public void WordsWordsRssAndMessages()
        {
            string word = unique("qw"), ann = word + "a";
            var annId = user(ann);
            post(site.FeedOf(annId), annId, "Status", "about " + word);
            var client = signIn(ann);
            Assert.Contains("about " + word, get(client, "/Search/Words?p=" + word));
            var rss = get(client, "/Search/WordsRss?p=" + word);
            // The RSS feed is XML whose item description holds the post text. The query a returns
            // no items.
            Assert.True(rss.StartsWith("<?xml") && rss.Contains("<description>about " + word + "</description>"));
            Assert.DoesNotContain("<item>", get(client, "/Search/WordsRss?p=a"));
            user(word + "cus", false);
            refused(signIn(word + "cus"), "/Search/WordsRss?p=" + word);
            // The messages search page names the searched word, and anonymous users are sent to
            // the login page.
            Assert.Contains("Searching all messages for " + word, get(client, "/Search/Messages?p=" + word));
            refused(null, "/Search/Messages?p=x");
        }
    }
}
