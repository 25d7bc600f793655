/*
 * Tests the stream pages of the running site. Each test inserts the rows it needs straight into
 * the database: people, groups, tags, systems, app feeds and activities. It then signs in and
 * checks the HTML, the redirect target or the status code. Names get a random suffix, so tests
 * sharing one site and database do not see each other's data. signIn turns client access on only
 * while it posts the login form, then restores the built-in-only settings. send asks /streams
 * pages for their ajax content, so the HTML checked is the stream itself.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Pulse.Data;
using Xunit;

namespace Pulse.Tests
{
    /// <summary>
    /// Shares the one Site instance with the other classes in the collection.
    /// </summary>
    [Collection("Site")]
    public class StreamsTests
    {
        /// <summary>
        /// The default principal for grant, so every feed a test creates is open to employees
        /// unless the test says otherwise.
        /// </summary>
        private static readonly Guid employees = DatabaseConstants.GroupIds.Employees;
        private readonly Site site;

        public StreamsTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// Holds the account id, its feed id and the suffixed name used to sign in.
        /// </summary>
        private class Person
        {
            public Guid Id, FeedId;
            public string Name;
        }

        /// <summary>A user whose stream the employees may read and contribute to.</summary>
        private Person person(string name, bool employee = true)
        {
            // Adds the first six hex digits of a fresh GUID to the name, so "reader", used by
            // three tests, maps to a different account each time.
            var person = new Person { Name = name + Guid.NewGuid().ToString("N").Substring(0, 6) };
            person.Id = site.CreateUser(person.Name, "pw", employee);
            person.FeedId = site.FeedOf(person.Id);
            // Gives employees Contribute access to the person's own feed.
            grant(person.FeedId);
            return person;
        }

        private HttpClient signIn(Person person)
        {
            // Sign-in needs EnableClientAccess. The finally block puts the built-in-only settings
            // back even if the sign-in assertion fails, and the returned client keeps its cookie.
            site.ConfigureWith("\"EnableClientAccess\":true");
            try
            {
                return site.SignIn(person.Name, "pw");
            }
            finally
            {
                site.Configure(Site.Builtin);
            }
        }

        private void add(string table, params object[] values)
        {
            // Builds a parameterised INSERT with one @pN per value. add("Invite", g, a) runs
            // "INSERT INTO Invite VALUES (@p0, @p1)". Without a column list, the values must match
            // the table's columns in count and order.
            site.Database.Execute("INSERT INTO " + table + " VALUES (" + string.Join(", ", values.Select((value, i) => "@p" + i)) + ")", values);
        }

        private void grant(Guid feedId, Guid? principal = null, AccessLevel level = AccessLevel.Contribute)
        {
            // The access level is stored as its integer value.
            add("FeedAccess", feedId, principal ?? employees, (int)level);
        }

        private void handle(Person person, string name)
        {
            // Adds a second login link keyed by a name. The Locate tests resolve /name and
            // /CORP/name through these links.
            add("ExternalSystemLink", person.Id, Site.BuiltinId, "AccountProvider/Name", name);
        }

        private Guid feed(string name, Guid entityType, string url = null)
        {
            var feedId = Guid.NewGuid();
            // A null url is stored as NULL.
            add("Feed", feedId, name, entityType, url);
            return feedId;
        }

        /// <summary>A group (or another page) that the principal reaches at the level; returns its feed.</summary>
        private Guid group(string name, Guid? principal = null, AccessLevel level = AccessLevel.Contribute, Guid? entityType = null, Guid? parentFeedId = null, string url = null, string key = null)
        {
            // Creates a feed and a page row pointing at it, with an optional parent feed and
            // external key, then grants the principal access.
            var feedId = feed(name, entityType ?? DatabaseConstants.EntityTypes.Group, url);
            add("Page (Id, FeedId, ParentFeedId, Name, ExternalKey)", Guid.NewGuid(), feedId, parentFeedId, name, key);
            grant(feedId, principal, level);
            return feedId;
        }

        private Guid tag(string name, string parent = null)
        {
            var feedId = feed(name, DatabaseConstants.EntityTypes.Tag);
            // The parent's id comes from a subquery on its name, so a parent must be created
            // first. With no parent the subquery compares to NULL, matches nothing and stores
            // NULL.
            site.Database.Execute("INSERT INTO List VALUES (@p0, @p1, @p2, (SELECT Id FROM List WHERE Name = @p3))", Guid.NewGuid(), feedId, name, parent);
            // Tags are granted to the all-users group rather than to employees.
            grant(feedId, DatabaseConstants.GroupIds.AllUsers);
            return feedId;
        }

        private Guid system(string name, bool requireSigning)
        {
            var feedId = feed(name, DatabaseConstants.EntityTypes.System);
            // A system is an account row on its own feed, with no login. RequireSigning decides
            // what DynamicPageEmbed may create under it.
            add("Account (AccountId, FeedId, DisplayName, RequireSigning)", Guid.NewGuid(), feedId, name, requireSigning);
            grant(feedId);
            return feedId;
        }

        private Guid post(Guid feedId, Person by, string text, string type = "Status", Guid? parentId = null, int daysAgo = 0)
        {
            var id = Guid.NewGuid();
            // daysAgo moves PostedUtc back by whole days from now. parentId ties comments, answers
            // and likes to the activity they belong to.
            add("Activity (Id, Type, FeedId, PostedById, PostedUtc, Text, ParentId)", id, type, feedId, by.Id, DateTime.UtcNow.AddDays(-daysAgo), text, parentId);
            return id;
        }

        private static HttpResponseMessage send(HttpClient client, string url)
        {
            // Only /streams URLs without an ajax parameter get ajax=true. "/streams/my" becomes
            // "/streams/my?ajax=true" and "/streams/my?filter=files" becomes
            // "/streams/my?filter=files&ajax=true". "/tag.found" and "/embed/streams/..." are left
            // as they are.
            var shell = url.StartsWith("/streams") && !url.Contains("ajax=");
            return client.GetAsync(url + (shell ? (url.Contains("?") ? "&" : "?") + "ajax=true" : "")).Result;
        }

        private static string get(HttpClient client, string url)
        {
            var response = send(client, url);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        private static string location(HttpClient client, string url)
        {
            var response = send(client, url);
            // Expects a 302 and returns the raw Location value, so relative targets compare as
            // written.
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            return response.Headers.Location.OriginalString;
        }

        private static void notFound(HttpClient client, string url)
        {
            Assert.Equal(HttpStatusCode.NotFound, send(client, url).StatusCode);
        }

        private static void contains(string html, params string[] texts)
        {
            foreach (var text in texts)
                Assert.Contains(text, html);
        }

        /// <summary>
        /// Takes object, so callers can pass a feed Guid or the literal "my".
        /// </summary>
        private static string stream(object feedId)
        {
            return "/streams/" + feedId + "/activities";
        }

        [Fact]
        public void StartNamesTopNewsOrThePersonalStream()
        {
            Person employee = person("starter"), customer = person("customer", false);
            // /streams/start answers with the target URL as its body. Employees get topNews on
            // their own feed and customers get personal.
            Assert.Equal("/streams/" + employee.FeedId + "/activities?view=topNews", get(signIn(employee), "/streams/start"));
            Assert.Equal("/streams/" + customer.FeedId + "/activities?view=personal", get(signIn(customer), "/streams/start"));
            // The anonymous request already carries ajax=true, so send is bypassed and the login
            // redirect is read directly.
            Assert.StartsWith("/Login", site.Get("/streams/start?ajax=true").Headers.Location.OriginalString);
        }

        [Fact]
        public void IndexSendsUnknownNamesToNotFound()
        {
            var client = signIn(person("indexer"));
            // The 404 redirect keeps ajax=true, and the id "my" renders the personal stream.
            Assert.Equal("/E/404?ajax=true", location(client, "/streams/index?id=nothing"));
            Assert.Contains("<h1>Personal</h1>", get(client, "/streams/index?id=my"));
        }

        [Fact]
        public void MyShowsOwnAndFollowedFeedsAndSuggestions()
        {
            Person reader = person("reader"), writer = person("writer"), popular = person("popular");
            Guid followed = group("followed"), other = group("other");
            add("Subscription (AccountId, FeedId)", reader.Id, followed);
            // Nine subscriptions from random account ids give "popular" the most followers, which
            // is what should put that name among the suggestions.
            for (int i = 0; i < 9; i++)
                add("Subscription (AccountId, FeedId)", Guid.NewGuid(), popular.FeedId);
            post(followed, writer, "in the followed group");
            post(other, writer, "in another group");
            post(reader.FeedId, reader, "on my own feed");
            var html = get(signIn(reader), "/streams/my");
            contains(html, "in the followed group", "on my own feed");
            Assert.DoesNotContain("in another group", html);
            Assert.Contains(popular.Name, html);
        }

        [Fact]
        public void MyShowsCustomersTheirGroups()
        {
            var customer = person("client", false);
            // The customer is the group's principal, so only the customer reaches it, and the page
            // should list it under "My groups".
            group("customer forum", customer.Id);
            post(customer.FeedId, customer, "a customer note");
            var html = get(signIn(customer), "/streams/my");
            contains(html, "My groups", "customer forum", "a customer note");
        }

        [Fact]
        public void MyRedirectsThePublicTimeline()
        {
            var me = person("public");
            var client = signIn(me);
            post(me.FeedId, me, "my public post");
            // The URL already has ajax=true, so send leaves it as it is.
            var url = location(client, "/streams/my?view=publicTimeline&ajax=true");
            // The redirect puts the account id in the path, not the feed id.
            Assert.Equal("/streams/" + me.Id + "/activities?view=publicTimeline&ajax=true", url);
            Assert.Contains("my public post", get(client, url));
        }

        [Fact]
        public void TopNewsPutsTheMostLikedFirst()
        {
            var me = person("news");
            var news = group("newsroom");
            // "liked news" is a day older than "plain news" but has a Like (null text, parent
            // liked), so top news must rank it first.
            var liked = post(news, me, "liked news", daysAgo: 1);
            post(news, me, "plain news");
            post(news, me, null, "Like", liked);
            // An Invite row for the user should make the invited group appear on top news.
            add("Invite", group("invited group"), me.Id);
            var html = get(signIn(me), "/streams/topnews");
            // InRange(x, 0, IndexOf(plain)) passes only if "liked news" is present and comes
            // before "plain news".
            Assert.InRange(html.IndexOf("liked news"), 0, html.IndexOf("plain news"));
            Assert.Contains("invited group", html);
        }

        [Fact]
        public void MentionsShowsWhatMentionsTheUser()
        {
            Person me = person("mentioned"), other = person("mentioner");
            // The Mention row ties the activity to the user's feed. The "@me" in the text alone
            // does not do this.
            add("Mention", post(other.FeedId, other, "hello @me"), me.FeedId);
            post(other.FeedId, other, "no mention");
            var html = get(signIn(me), "/streams/mentions");
            Assert.Contains("hello @me", html);
            Assert.DoesNotContain("no mention", html);
        }

        [Fact]
        public void ActivitiesOfAPersonOrACustomer()
        {
            Person colleague = person("colleague"), customer = person("buyer", false);
            post(colleague.FeedId, colleague, "colleague post");
            // The Badge row should appear on the colleague's stream.
            add("Badge", colleague.Id, "Helper", DateTime.UtcNow);
            var client = signIn(person("visitor"));
            var html = get(client, stream(colleague.FeedId));
            contains(html, "colleague post", "Helper");
            // A customer's stream labels the name with "(customer)".
            Assert.Contains(customer.Name + " (customer)", get(client, stream(customer.FeedId)));
        }

        [Fact]
        public void ActivitiesOfASystemCountItsPagesByType()
        {
            var crm = system("crm", false);
            // A custom-type page whose parent is the system feed, counted on the system page as
            // "custom (1)".
            group("Acme account", entityType: DatabaseConstants.EntityTypes.Custom, parentFeedId: crm);
            var html = get(signIn(person("sysviewer")), stream(crm));
            contains(html, "custom (1)", "Acme account");
        }

        [Fact]
        public void ActivitiesOfAGroupShowItsActivities()
        {
            var member = person("member");
            var team = group("team", member.Id);
            post(team, member, "team news");
            var client = signIn(member);
            Assert.Contains("team news", get(client, stream(team)));
            // Sets the page's address local part to "team". With the prefix and suffix below, the
            // address shown is "pulse+" + "team" + "@example.com".
            site.Database.Execute("UPDATE Page SET EmailAddress = 'team' WHERE FeedId = @p0", team);
            // This settings row drops EnableClientAccess, but the client has already signed in,
            // and the finally block restores the usual settings.
            site.ConfigureWith("\"NotificationEmailConfig\":{\"PageCanHaveAddress\":true,\"PageAddressPrefix\":\"pulse+\",\"PageAddressSuffix\":\"@example.com\"}");
            try
            {
                Assert.Contains("pulse+team@example.com", get(client, stream(team)));
            }
            finally
            {
                site.Configure(Site.Builtin);
            }
            // An unknown feed id gives 404.
            notFound(client, stream(Guid.NewGuid()));
        }

        [Fact]
        public void ActivitiesOfATagAndItsTree()
        {
            var me = person("tagger");
            // Builds the tree languages > csharp > generics through parent names, and the csharp
            // page must show both its parent and its child.
            tag("languages");
            var csharp = tag("csharp", "languages");
            tag("generics", "csharp");
            add("Mention", post(me.FeedId, me, "about #csharp"), csharp);
            var html = get(signIn(me), stream(csharp));
            contains(html, "about #csharp", "languages", "generics", me.Name);
        }

        [Fact]
        public void ActivitiesOfAnAppFeedShowTheApp()
        {
            var me = person("appuser");
            Guid app = Guid.NewGuid(), itemType = Guid.NewGuid();
            // The app row and an entity type owned by it. A feed of that type should name the app
            // on its stream.
            add("ClientApp", app, "Lead tracker", "http://app.example");
            add("EntityType", itemType, "lead", app);
            var lead = feed("lead 7", itemType);
            grant(lead);
            post(lead, me, "lead called");
            var client = signIn(me);
            var html = get(client, stream(lead));
            contains(html, "Lead tracker", "lead called");
            // The appid parameter on the personal stream also names the app.
            Assert.Contains("Lead tracker", get(client, "/streams/my/activities?appid=" + app));
        }

        [Fact]
        public void ActivityAndMyActivityShowAnActivityOfTheStream()
        {
            Person me = person("reader"), author = person("author");
            Guid team = group("activity group"), topic = tag("activitytag");
            var onAccount = post(author.FeedId, author, "account activity");
            post(author.FeedId, me, "a comment", "Comment", onAccount);
            var question = post(author.FeedId, author, "a question?", "Question");
            post(author.FeedId, me, "an answer", "Answer", question);
            var client = signIn(me);
            // Opens a single activity under the stream of the given feed.
            Func<Guid, Guid, string> open = (feedId, activityId) => get(client, stream(feedId) + "/" + activityId);
            // The one Comment on the activity gives "0 likes, 1 comments".
            Assert.Contains("0 likes, 1 comments", open(author.FeedId, onAccount));
            Assert.Contains("group activity", open(team, post(team, author, "group activity")));
            Assert.Contains("tag activity", open(topic, post(topic, author, "tag activity")));
            // The question page shows the name of the person who answered.
            Assert.Contains(me.Name, open(author.FeedId, question));
            var mine = post(me.FeedId, me, "my own activity");
            Assert.Contains("my own activity", open(me.FeedId, mine));
            Assert.Contains("my own activity", get(client, "/streams/myactivity?activityId=" + mine));
            // myactivity only finds activities on the signed-in user's own feed, so another
            // person's activity gives 404.
            notFound(client, "/streams/myactivity?activityId=" + onAccount);
            // An activity opened under a feed it does not belong to gives 404.
            notFound(client, stream(team) + "/" + onAccount);
        }

        [Fact]
        public void DetailPagesShowEveryAnswerAndComment()
        {
            var me = person("answerer");
            var question = post(me.FeedId, me, "why?", "Question");
            post(me.FeedId, me, "because", "Answer", question);
            post(me.FeedId, me, "and so", "Answer", question);
            var news = post(me.FeedId, me, "news");
            for (int i = 0; i < 4; i++)
                post(me.FeedId, me, "remark" + i, "Comment", news);
            var client = signIn(me);
            // The question's two answers are counted as "2 comments".
            contains(get(client, "/streams/question?questionId=" + question), "2 comments", "because", "and so");
            contains(get(client, stream(me.FeedId) + "/" + news), "4 comments", "remark0", "remark3");
        }

        [Fact]
        public void MyRssListsThePersonalStream()
        {
            Person me = person("reader"), other = person("writer");
            add("Subscription (AccountId, FeedId)", me.Id, other.FeedId);
            post(other.FeedId, other, "followed news");
            // Calls GetAsync directly, so no ajax parameter is added. The user follows the
            // writer's feed, so the writer's post is in the feed.
            var rss = signIn(me).GetAsync("/streams/my/rss").Result;
            Assert.Equal("application/rss+xml", rss.Content.Headers.ContentType.MediaType);
            Assert.Contains("<description>followed news</description>", rss.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void TimelineShowsEachDateRange()
        {
            var me = person("historian");
            var history = group("history", me.Id);
            post(history, me, "three days ago", daysAgo: 3);
            post(history, me, "just now");
            var client = signIn(me);
            Assert.Contains("three days ago", get(client, "/streams/timeline"));
            // The today range must leave out the post from three days ago, while lastWeek includes
            // it.
            var html = get(client, "/streams/timelinefragment?dateRange=today");
            Assert.Contains("just now", html);
            Assert.DoesNotContain("three days ago", html);
            Assert.Contains("three days ago", get(client, "/streams/timelinefragment?dateRange=lastWeek"));
            // A customer asking for the timeline fragment is sent to E403.
            Assert.Equal("/E/E403", location(signIn(person("outsider", false)), "/streams/timelinefragment"));
        }

        [Fact]
        public void ChromelessPagesEmbedTheStream()
        {
            var me = person("embedder");
            var embedded = group("embedded group");
            post(embedded, me, "embedded news");
            var client = signIn(me);
            Assert.Contains("<h1>embedded group</h1>", get(client, "/streams/" + embedded + "/chromelessactivities?mode=embed"));
            Assert.Contains("embedded news", get(client, "/streams/" + embedded + "/embed"));
            // The blank variant renders an empty body.
            Assert.Contains("<body></body>", get(client, "/streams/" + embedded + "/chromelessactivitiesblank?mode=embed"));
        }

        [Fact]
        public void EmbedFramesTheStreamInEmbedMode()
        {
            var me = person("framer");
            // The /embed prefix does not start with /streams, so send adds no ajax. The page
            // frames the stream and appends mode=embed, with & written as &amp; in the HTML.
            var html = get(signIn(me), "/embed/streams/" + me.FeedId + "/chromelessactivities?filter=Files");
            Assert.Contains("<iframe src=\"/streams/" + me.FeedId + "/chromelessactivities?filter=Files&amp;mode=embed\"", html);
        }

        [Fact]
        public void AnonymousStreamRequestsGoToSignIn()
        {
            var closed = group("closed group");
            // Anonymous requests for these pages get 200 with a script that opens /Login in the
            // top window.
            foreach (var url in new[] { stream(closed), stream("my"), "/streams/myfollowers", "/streams/myfollowing" })
                Assert.Contains("window.open('/Login', '_top')", get(site.Client, url));
            // In embed mode, anonymous requests are redirected to /Login instead.
            Assert.EndsWith("/Login", location(site.Client, "/streams/" + closed + "/chromelessactivities?mode=embed"));
            Assert.EndsWith("/Login", location(site.Client, "/streams/my/chromelessactivities?mode=embed&view=personal"));
        }

        [Fact]
        public void LocateFindsPeopleAndTags()
        {
            var me = person("locator");
            handle(me, me.Name);
            handle(me, "CORP\\" + me.Name);
            var found = tag("found");
            // /name resolves through the name link, and the query string is carried to the target.
            Assert.Equal("/streams/" + me.FeedId + "/activities?x=1", location(site.Client, "/" + me.Name + "?x=1"));
            // /CORP/name matches the link key "CORP\name".
            Assert.Equal(stream(me.FeedId), location(site.Client, "/CORP/" + me.Name));
            Assert.Equal(stream(found), location(site.Client, "/tag.found"));
            notFound(site.Client, "/nobody");
            // An unknown tag gives 404, but with autoCreate=true the site creates it and redirects
            // to its stream.
            notFound(site.Client, "/tag.new" + me.Name);
            Assert.StartsWith("/streams/", location(site.Client, "/tag.new" + me.Name + "?autoCreate=true"));
        }

        [Fact]
        public void LocateEmbedEmbedsThePersonOrTheTag()
        {
            var me = person("embedded");
            handle(me, me.Name);
            handle(me, "CORP\\" + me.Name);
            post(me.FeedId, me, "embedded person");
            add("Mention", post(me.FeedId, me, "embedded tag"), tag("embeddedtag"));
            var client = signIn(me);
            Assert.Contains("embedded person", get(client, "/" + me.Name + "/embed"));
            Assert.Contains("embedded person", get(client, "/CORP/" + me.Name + "/embed"));
            var html = get(client, "/tag.embeddedtag/embed");
            Assert.Contains("embedded tag", html);
            // The tag embed shows only activities that mention the tag, not the person's other
            // posts.
            Assert.DoesNotContain("embedded person", html);
        }

        [Fact]
        public void LocateTagAndLocatePageFindByName()
        {
            var tagged = tag("Located");
            var page = group("Located group");
            // Lookup ignores case: "located" finds "Located", and the query string is kept.
            Assert.Equal("/streams/" + tagged + "/activities?a=b", location(site.Client, "/tags/located?a=b"));
            Assert.Equal(stream(page), location(site.Client, "/groups/located group"));
            notFound(site.Client, "/tags/nothing");
            notFound(site.Client, "/groups/nothing");
        }

        [Fact]
        public void LocatePageEmbedFindsByKeyOrUrl()
        {
            var page = group("crm item", entityType: DatabaseConstants.EntityTypes.Custom, url: "http://crm.example/item", key: "item-1");
            // Found by URL, the chromeless page is chosen with rewriteUrls=false, and embedId is
            // passed through.
            Assert.StartsWith("/streams/" + page + "/chromelessactivities?mode=embed&rewriteUrls=false&embedId=e1", location(site.Client, "/embed?url=http://crm.example/item&embedId=e1"));
            // Found by external key, with full=true the full activities page is chosen with
            // rewriteUrls=true.
            Assert.StartsWith("/streams/" + page + "/activities?mode=embed&rewriteUrls=true", location(site.Client, "/embed?externalKey=item-1&url=x&full=true"));
            notFound(site.Client, "/embed?url=http://crm.example/none");
        }

        [Fact]
        public void DynamicPageEmbedKeepsPagesOfUnsignedSystems()
        {
            Guid open = system("seeder", false), signing = system("signer", true);
            var embed = "/streams/dynamicpageembed?mode=embed&parentId=";
            // For an unsigned system the response links to /embed with the URL encoded.
            Assert.Contains("/embed?url=http%3a%2f%2fcrm.example%2f1", get(site.Client, embed + open + "&url=http://crm.example/1&title=Globex&externalKey=g1"));
            get(site.Client, embed + open + "&url=http://crm.example/2&title=Globex Inc&externalKey=g1");
            // The second call uses the same external key, so the page is updated with the new name
            // and URL rather than duplicated.
            Assert.Equal("Globex Inc http://crm.example/2", site.Database.Scalar("SELECT p.Name || ' ' || f.Url FROM Page p JOIN Feed f ON f.FeedId = p.FeedId WHERE p.ParentFeedId = @p0", open));
            get(site.Client, embed + signing + "&url=http://crm.example/3&title=Initech");
            // Under a system that requires signing, no page is created.
            Assert.Null(site.Database.Scalar("SELECT 1 FROM Page WHERE ParentFeedId = @p0", signing));
        }

        [Fact]
        public void StatusEntryOffersFileSourcesOrComments()
        {
            var me = person("entry");
            Guid readable = group("readable", me.Id, AccessLevel.Read), joined = group("joined", me.Id);
            add("FileSource", readable, "Team documents", "http://docs.example");
            var client = signIn(me);
            // With Read access, the status entry offers the group's file source.
            Assert.Contains("Team documents", get(client, "/streams/statusentry?streamId=" + readable));
            // With Contribute access, it offers a comment box.
            Assert.Contains("placeholder=\"Comment\"", get(client, "/streams/statusentry?streamId=" + joined));
        }

        [Fact]
        public void AboutDescribesPulse()
        {
            Assert.Contains("About Pulse", get(site.Client, "/streams/about"));
        }

        [Fact]
        public void AccessComesFromAccountGroupsAndAllUsers()
        {
            var me = person("grouped");
            var project = Guid.NewGuid();
            // A security group "Project X" with the user as a member, so access granted to the
            // group reaches the user.
            add("SecurityGroup (GroupId, Name)", project, "Project X");
            add("GroupMember", project, me.Id);
            var best = group("best level", project, AccessLevel.Read);
            // best gives Read through the group and Contribute to the user directly. The higher
            // level should win, so no read-only notice appears.
            grant(best, me.Id);
            var client = signIn(me);
            Func<Guid, string> open = feedId => get(client, stream(feedId));
            Assert.DoesNotContain("Only the members", open(group("via group", project)));
            Assert.DoesNotContain("Only the members", open(best));
            Assert.DoesNotContain("Only the members", open(group("all users", DatabaseConstants.GroupIds.AllUsers)));
            // Read through the group alone shows the "Only the members" notice.
            Assert.Contains("Only the members", open(group("read only", project, AccessLevel.Read)));
            // A group granted only to an unrelated principal gives 403.
            Assert.Equal(HttpStatusCode.Forbidden, send(client, stream(group("outside", Guid.NewGuid(), AccessLevel.Administer))).StatusCode);
        }

        [Fact]
        public void ViewsAndFiltersSelectActivities()
        {
            Person me = person("selector"), other = person("other");
            Guid second = group("second"), view = Guid.NewGuid(), othersView = Guid.NewGuid(), readLater = Guid.NewGuid();
            add("Subscription (AccountId, FeedId)", me.Id, second);
            var status = post(me.FeedId, me, "status");
            // A ShareFile activity in the followed group, with a random FileId, is the only file
            // activity.
            add("Activity (Id, Type, FeedId, PostedById, PostedUtc, Text, FileId)", Guid.NewGuid(), "ShareFile", second, me.Id, DateTime.UtcNow, "file", Guid.NewGuid());
            add("FeedView (Id, AccountId, Name)", view, me.Id, "Second only");
            add("FeedView (Id, AccountId, Name)", othersView, other.Id, "Not mine");
            add("FeedViewFeed", view, second);
            add("FeedViewFeed", othersView, second);
            // A filter on the user's feed with value 1 containing the status post, which
            // view=readlater should select.
            add("FeedFilter", readLater, me.FeedId, 1);
            add("FeedFilterActivity", readLater, status);
            var client = signIn(me);
            Func<string, string> shown = url =>
            {
                var html = get(client, url);
                // Checks for link text of exactly "status" or "file", and returns the texts found
                // in that fixed order, joined by a space.
                return string.Join(" ", new[] { "status", "file" }.Where(text => html.Contains("\">" + text + "</a>")));
            };
            Assert.Equal("file", shown("/streams/my?filter=files"));
            Assert.Equal("file", shown("/streams/my?view=" + view));
            Assert.Equal("file", shown("/streams/my/activities?viewid=" + view));
            // A view owned by another account is not applied, so both activities show.
            Assert.Equal("status file", shown("/streams/my?view=" + othersView));
            Assert.Equal("status", shown("/streams/my?view=readlater"));
        }
    }
}
