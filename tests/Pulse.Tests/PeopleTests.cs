/*
 * Tests the directories, profiles, follower pages, creation forms, stream settings and experts
 * pages of a running site. Each test instance gets its own eight-character suffix, unique,
 * appended to every name it creates and used in s= searches, so listings only match this test's
 * rows. person seeds accounts, stream seeds pages, tags or systems with one access grant, post
 * seeds activities, and signIn opens a session. send, get and status always add ajax=true and
 * assert on the status code or on substrings of the HTML.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Types = Pulse.Data.DatabaseConstants.EntityTypes;
using Xunit;
using static Pulse.AccessLevel;
using static System.Net.HttpStatusCode;
using static Pulse.Data.DatabaseConstants.GroupIds;

namespace Pulse.Tests
{
    /// <summary>Directories, profiles, followers, creation forms, stream settings and experts.</summary>
    [Collection("Site")]
    public class PeopleTests
    {
        private readonly Site site;
        /// <summary>
        /// xUnit builds a new instance for every test, so each test's names share one suffix that
        /// no other test uses.
        /// </summary>
        private readonly string unique = Guid.NewGuid().ToString("N").Substring(0, 8);

        public PeopleTests(Site site)
        {
            this.site = site;
        }

        private Guid person(string name, bool employee = true)
        {
            var id = site.CreateUser(name + unique, "pw", employee);
            // Employees may contribute to each new personal feed.
            add("FeedAccess", site.FeedOf(id), Employees, (int)Contribute);
            return id;
        }

        /// <summary>Signs in (customers too: client access on) and leaves the settings plain.</summary>
        private HttpClient signIn(Guid id)
        {
            site.ConfigureWith("\"EnableClientAccess\":true");
            // Sign-in takes the display name, so it reads the suffixed name back from Account
            // instead of rebuilding it.
            var client = site.SignIn((string)site.Database.Scalar("SELECT DisplayName FROM Account WHERE AccountId = @p0", id), "pw");
            site.Configure(Site.Builtin);
            return client;
        }

        private void add(string table, params object[] values)
        {
            // Binds one positional parameter per value, matching the table's column order or the
            // column list written into table.
            site.Database.Execute("INSERT INTO " + table + " VALUES (" + string.Join(", ", values.Select((value, i) => "@p" + i)) + ")", values);
        }

        /// <summary>A page, tag or system that the principal reaches at the level; returns its feed.</summary>
        private Guid stream(string name, Guid entityType, Guid principal, AccessLevel level = Contribute, Guid? parentFeedId = null)
        {
            var feedId = Guid.NewGuid();
            // Stream names carry the suffix too, so the s= searches and text checks find exactly
            // this stream.
            add("Feed (FeedId, Name, EntityTypeId)", feedId, name + unique, entityType);
            // Group becomes a Page, optionally under a parent feed; Tag becomes a List; any other
            // type, such as System, is stored as an Account whose display name is the stream name.
            if (entityType == Types.Group)
                add("Page (Id, FeedId, Name, ParentFeedId)", Guid.NewGuid(), feedId, name + unique, parentFeedId);
            else
                add(entityType == Types.Tag ? "List (Id, FeedId, Name)" : "Account (AccountId, FeedId, DisplayName)", Guid.NewGuid(), feedId, name + unique);
            // A single grant for principal at level, so with Administer the principal manages the
            // stream, with Read they only see it, and nobody else has access.
            add("FeedAccess", feedId, principal, (int)level);
            return feedId;
        }

        private Guid post(Guid feedId, Guid by, string type = "Status")
        {
            var id = Guid.NewGuid();
            // Timestamped now, so these activities count as recent on the pages under test.
            add("Activity (Id, Type, FeedId, PostedById, PostedUtc)", id, type, feedId, by, DateTime.UtcNow);
            return id;
        }

        private static HttpResponseMessage send(HttpClient client, string url)
        {
            // Appends ajax=true to every request, with & after an existing query, for example
            // "/streams/people?s=x" becomes "/streams/people?s=x&ajax=true".
            return client.GetAsync(url + (url.Contains("?") ? "&" : "?") + "ajax=true").Result;
        }

        /// <summary>
        /// Asserts 200 and that every given text appears, then returns the HTML for further checks.
        /// </summary>
        private static string get(HttpClient client, string url, params string[] texts)
        {
            var response = send(client, url);
            Assert.Equal(OK, response.StatusCode);
            var html = response.Content.ReadAsStringAsync().Result;
            foreach (var text in texts)
                Assert.Contains(text, html);
            return html;
        }

        private static void status(HttpStatusCode code, HttpClient client, params string[] urls)
        {
            foreach (var url in urls)
                Assert.Equal(code, send(client, url).StatusCode);
        }

        [Fact]
        public void DirectoriesListSearchAndPage()
        {
            var me = person("viewer");
            var people = Enumerable.Range(0, 10).Select(i => person("dir" + i)).ToList();
            var customer = person("dirbuyer", false);
            add("Subscription (AccountId, FeedId)", me, site.FeedOf(people[3]));
            var client = signIn(me);
            get(client, "/streams/people?s=" + unique, "dirbuyer" + unique + "</a> (customer)", "12 in all", "pagenum=1\">Next");
            Assert.Contains("viewer" + unique, get(client, "/streams/people?pagenum=1&s=" + unique));
            get(client, "/streams/people?view=following", "dir3" + unique, "1 in all");
            post(stream("grp", Types.Group, Employees), me);
            get(client, "/streams/groups?s=grp" + unique, "grp" + unique, "1 updates", "/streams/creategroup");
            stream("tag", Types.Tag, AllUsers);
            get(client, "/streams/tags?view=Top&s=" + unique, "#tag" + unique, "/streams/createtag");
            stream("sys", Types.System, Employees);
            // A user without administrator rights sees systems but no link to create one.
            Assert.DoesNotContain("/streams/createsystem", get(client, "/streams/systems?s=" + unique, "sys" + unique));
            // An unknown view name gives a server error, and a customer is refused the people
            // directory.
            status(InternalServerError, client, "/streams/people?view=oldest");
            status(Forbidden, signIn(customer), "/streams/people");
        }

        [Fact]
        public void ProfileShowsOrgChartAndExpertiseOrLeadsToTheExternalProfile()
        {
            Guid boss = person("boss"), me = person("middle"), report = person("report");
            // Each Manager row pairs an account with its manager: boss manages me, and me manages
            // report.
            add("Manager", me, boss);
            add("Manager", report, me);
            var tag = stream("expertise", Types.Tag, AllUsers);
            // The expertise comes from a tag mentioned in one of me's own posts.
            add("Mention", post(site.FeedOf(me), me), tag);
            var client = signIn(report);
            var profile = "/streams/" + site.FeedOf(me) + "/viewprofile";
            var html = get(client, profile, "#expertise" + unique);
            // On the profile, the manager must come before the "Manages" heading, and the report
            // after it.
            Assert.True(html.IndexOf("boss" + unique) < html.IndexOf("Manages") && html.IndexOf("Manages") < html.IndexOf("report" + unique));
            // A tag feed has no profile page.
            status(NotFound, client, "/streams/" + tag + "/viewprofile");
            // Once a profile URL template is configured, the built-in profile is gone, and a user
            // with no external link gives 404.
            site.ConfigureWith("\"UserProfileUrl\":\"http://profiles.example/{0}\"");
            try
            {
                status(NotFound, client, profile);
                // With an ExternalSystemLink the page redirects by script to the template with {0}
                // replaced by the linked value.
                add("ExternalSystemLink", me, Site.BuiltinId, "AccountProvider/Name", "mid" + unique);
                get(client, profile, "window.location = 'http://profiles.example/mid" + unique);
            }
            finally
            {
                // Restores the builtin settings even when an assertion fails, so later tests see
                // the default configuration.
                site.Configure(Site.Builtin);
            }
        }

        [Fact]
        public void FollowersAndFollowingOfEachStream()
        {
            Guid me = person("follower"), other = person("followed");
            // me administers the group and follows it, so its followers page says so and links to
            // its settings.
            Guid group = stream("followgroup", Types.Group, me, Administer), tag = stream("followtag", Types.Tag, AllUsers);
            add("Subscription (AccountId, FeedId)", me, group);
            var client = signIn(me);
            get(client, "/streams/" + site.FeedOf(other) + "/followers", "Followers of", "followed" + unique);
            get(client, "/streams/" + group + "/followers", "followgroup" + unique, "You follow it.", "/settings\">Settings");
            get(client, "/streams/" + tag + "/followers", "followtag" + unique);
            get(client, "/streams/" + site.FeedOf(me) + "/followers", "My followers");
            get(client, "/streams/" + site.FeedOf(other) + "/following", "Followed by", "followed" + unique);
            get(client, "/streams/" + tag + "/following", "followtag" + unique);
            get(client, "/streams/" + site.FeedOf(me) + "/following", "Whom I follow");
            // A group has no following page, and asking for one gives a server error.
            status(InternalServerError, client, "/streams/" + group + "/following");
        }

        [Fact]
        public void FollowerPagesListThePeople()
        {
            Guid me = person("listed"), fan = person("fan");
            // fan follows me's feed, so each one shows up as a linked list item on the other's
            // page.
            add("Subscription (AccountId, FeedId)", fan, site.FeedOf(me));
            var client = signIn(me);
            get(client, "/streams/" + site.FeedOf(me) + "/followers", "\">fan" + unique + "</a></li>");
            get(client, "/streams/" + site.FeedOf(fan) + "/following", "\">listed" + unique + "</a></li>");
        }

        [Fact]
        public void CreationFormsOfferTheDefaultAccess()
        {
            Guid me = person("creator"), admin = person("admin");
            site.Database.Execute("UPDATE Account SET IsAdministrator = 1 WHERE AccountId = @p0", admin);
            Guid system = stream("crm", Types.System, me, Administer), group = stream("mine", Types.Group, me, Administer);
            var client = signIn(me);
            // With page addresses enabled, the group form shows an address input between the
            // configured prefix and suffix.
            site.ConfigureWith("\"NotificationEmailConfig\":{\"PageCanHaveAddress\":true,\"PageAddressPrefix\":\"pulse+\",\"PageAddressSuffix\":\"@example.com\"}");
            try
            {
                get(client, "/streams/creategroup", "pulse+<input", "Employees<select name=\"AccessLevel\">", "<option selected>Contribute", "creator" + unique + "<select");
            }
            finally
            {
                site.Configure(Site.Builtin);
            }
            get(client, "/streams/createtag", "All users<select name=\"AccessLevel\"><option selected>Read");
            get(client, "/streams/" + system + "/createsystemfeed", "Create a feed of crm" + unique, "<option selected>Write");
            get(signIn(admin), "/streams/createsystem", "Create a system");
            // me may not create systems, nor feeds under a system that only Employees can
            // contribute to.
            status(Forbidden, client, "/streams/createsystem", "/streams/" + stream("theirs", Types.System, Employees) + "/createsystemfeed");
            // A group is not a system, so asking for a system-feed form under it gives 404.
            status(NotFound, client, "/streams/" + group + "/createsystemfeed");
        }

        [Fact]
        public void SettingsOfSystemsGroupsTagsAndOneself()
        {
            Guid me = person("owner"), other = person("neighbour"), provider = Guid.NewGuid();
            var system = stream("settled", Types.System, me, Administer);
            // Besides me's Administer grant, AllUsers may read the system, and a DomainSecurity
            // row ties it to provider.
            add("FeedAccess", system, AllUsers, (int)Read);
            add("DomainSecurity", system, provider);
            // The group's parent feed is the system, so its settings describe it as a feed of its
            // system.
            var group = stream("sysfeed", Types.Group, me, Administer, system);
            var filter = Guid.NewGuid();
            // A filter with one RSS source is attached to the group, and its settings should show
            // the source URL.
            add("FeedFilter", filter, group, 0);
            add("FeedSource", filter, "http://news.example/rss");
            Guid parent = stream("parent", Types.Tag, me, Administer), tag = stream("middle", Types.Tag, me, Administer);
            // Each pair sets the second tag's ParentId to the List id of the first, building the
            // chain parent → middle → child.
            foreach (var pair in new[] { new[] { parent, tag }, new[] { tag, stream("child", Types.Tag, AllUsers) } })
                site.Database.Execute("UPDATE List SET ParentId = (SELECT Id FROM List WHERE FeedId = @p0) WHERE FeedId = @p1", pair[0], pair[1]);
            // A notification setting of 0 for me; my settings are then expected to show no checked
            // box.
            add("NotificationSetting", me, 0);
            var client = signIn(me);
            // The provider in the configuration uses the same id as the DomainSecurity row, so its
            // domain appears selected on the system's settings.
            site.ConfigureWith("\"DomainSecurityProviders\":[{\"$type\":\"Pulse.AllowedDomainsSecurityProviderDescription, Pulse.Web.UI\",\"Id\":\"" + provider + "\",\"Domains\":\"intranet.example\"}]");
            try
            {
                get(client, "/streams/" + system + "/settings", "selected>intranet.example", "Employees<select name=\"AccessLevel\"><option>Read</option><option selected>Contribute");
            }
            finally
            {
                site.Configure(Site.Builtin);
            }
            get(client, "/streams/" + group + "/settings", "A feed of its system", "http://news.example/rss");
            get(client, "/streams/" + tag + "/settings", "value=\"parent" + unique, "#child" + unique);
            Assert.DoesNotContain("checked", get(client, "/streams/my/settings", "value=\"owner" + unique));
            // Settings are refused for another person's feed and for a group where me holds only
            // Read.
            status(Forbidden, client, "/streams/" + site.FeedOf(other) + "/settings", "/streams/" + stream("read", Types.Group, me, Read) + "/settings");
            // Without a session the settings page leads to the login page.
            Assert.Contains("/Login", get(site.NewClient(), "/streams/my/settings"));
        }

        [Fact]
        public void ExpertsAndQuestions()
        {
            Guid me = person("asker"), expert = person("expert");
            var tag = stream("experttag", Types.Tag, AllUsers);
            post(tag, expert);
            post(tag, expert);
            var said = post(tag, me);
            var client = signIn(me);
            // The expert's two posts and me's one in the tag give "2 posts" for the expert, listed
            // ahead of the asker.
            var html = get(client, "/streams/experts?tag=experttag" + unique, "You posted 1 times", "expert" + unique + "</a>: 2 posts");
            Assert.True(html.IndexOf("expert" + unique) < html.IndexOf("asker" + unique));
            get(client, "/streams/question?questionId=" + post(tag, me, "Question"), "People who answer");
            // A Status activity is not a question, so the question page gives 404 for it.
            status(NotFound, client, "/streams/question?questionId=" + said);
            get(client, "/streams/unansweredquestions", "Unanswered questions");
            get(client, "/streams/askquestion", "name=\"Text\"");
        }
    }
}
