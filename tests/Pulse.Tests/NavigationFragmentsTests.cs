/*
 * Tests the navigation bar and the HTML fragments of a running site by driving it with HTTP
 * clients that are signed in as freshly created users. Each test seeds rows straight into the
 * database through add, using person, stream and follow to build it. It then fetches pages through
 * get or status and checks for substrings of the returned markup. person turns client access on
 * only while it signs in, then puts the builtin settings back, and the client it returns keeps
 * being used after that reset.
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
    /// Tests in the "Site" collection do not run in parallel with each other, which matters because
    /// person changes the site's shared configuration around each sign-in.
    /// </summary>
    [Collection("Site")]
    public class NavigationFragmentsTests
    {
        /// <summary>
        /// stream uses tagType to choose between the List and Page tables, and tests pass either
        /// type to pick which kind of stream they create.
        /// </summary>
        private static readonly Guid tagType = DatabaseConstants.EntityTypes.Tag, groupType = DatabaseConstants.EntityTypes.Group;
        private readonly Site site;

        public NavigationFragmentsTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// Groups what a test needs about one user: account id, personal feed id, the suffixed name
        /// and a client holding that user's session.
        /// </summary>
        private class Person
        {
            public Guid Id, FeedId;
            public string Name;
            public HttpClient Client;
        }

        /// <summary>A signed-in user whose stream all users may view.</summary>
        private Person person(string name, bool employee = true)
        {
            // A six-character slice of a new Guid keeps names from different calls apart, so
            // assertions on a name match only this user.
            var person = new Person { Name = name + Guid.NewGuid().ToString("N").Substring(0, 6) };
            person.Id = site.CreateUser(person.Name, "pw", employee);
            person.FeedId = site.FeedOf(person.Id);
            // Gives the AllUsers group view access to the new personal feed, so other test users
            // can open it.
            add("FeedAccess", person.FeedId, DatabaseConstants.GroupIds.AllUsers, (int)AccessLevel.View);
            // Client access is switched on only for the sign-in, so that non-employees can sign in
            // too; the next lines reset the settings before any page is fetched.
            site.ConfigureWith("\"EnableClientAccess\":true");
            person.Client = site.SignIn(person.Name, "pw");
            site.Configure(Site.Builtin);
            return person;
        }

        private void add(string table, params object[] values)
        {
            // Builds one positional parameter per value, so values must follow the table's column
            // order or the column list embedded in table. For example, add("Subscription
            // (AccountId, FeedId)", a, f) runs "INSERT INTO Subscription (AccountId, FeedId)
            // VALUES (@p0, @p1)" with a and f bound in that order.
            site.Database.Execute("INSERT INTO " + table + " VALUES (" + string.Join(", ", values.Select((value, i) => "@p" + i)) + ")", values);
        }

        /// <summary>A page or tag that all users may view; returns its feed.</summary>
        private Guid stream(string name, Guid entityType, out Guid id)
        {
            // The feed id is returned, while id receives the List or Page row id, which tests need
            // for ListFeed and ParentId rows.
            Guid feedId = Guid.NewGuid();
            id = Guid.NewGuid();
            add("Feed", feedId, name, entityType, null);
            // Only tagType goes to List; every other type, including Custom, is stored as a Page.
            add((entityType == tagType ? "List" : "Page") + " (Id, FeedId, Name)", id, feedId, name);
            add("FeedAccess", feedId, DatabaseConstants.GroupIds.AllUsers, (int)AccessLevel.View);
            return feedId;
        }

        private void follow(Guid accountId, Guid feedId)
        {
            add("Subscription (AccountId, FeedId)", accountId, feedId);
        }

        private static HttpStatusCode status(HttpClient client, string url)
        {
            // Returns only the status code; unlike get it neither adds ajax=true nor asserts
            // success.
            return client.GetAsync(url).Result.StatusCode;
        }

        private static string get(HttpClient client, string url)
        {
            // Only /streams URLs get ajax=true, joined with & when a query already exists:
            // "/streams/my" becomes "/streams/my?ajax=true", while /Fragments URLs are sent
            // unchanged.
            var response = client.GetAsync(url.StartsWith("/streams") ? url + (url.Contains("?") ? "&" : "?") + "ajax=true" : url).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        private static void contains(string html, params string[] texts)
        {
            // Asserts each text in turn, so a failure names the first missing one.
            foreach (var text in texts)
                Assert.Contains(text, html);
        }

        [Fact]
        public void MyNavShowsViewsFiltersFavoritesAppsAndUnreadCounts()
        {
            // The team group is attached to the "Work" view through FeedViewFeed, so the nav
            // should list it under that view with a link to its activities.
            var me = person("nav");
            Guid team = stream("n10navteam", groupType, out _), view = Guid.NewGuid(), app = Guid.NewGuid();
            add("FeedView (Id, AccountId, Name)", view, me.Id, "Work");
            add("FeedViewFeed", view, team);
            add("ClientApp", app, "Nav app", "http://app.example");
            contains(get(me.Client, "/streams/my"), "view=TopNews", "viewid=" + view, team + "/activities\">n10navteam", "appid=" + app, "Messages (0)", "Notifications (0)");
            // The filter is requested in lower case, yet the nav is expected to mark the Files
            // item as selected with its link spelled "Files".
            Assert.Contains("class=\"selected\"><a href=\"/streams/my/activities?view=personal&viewid=" + view + "&filter=Files", get(me.Client, "/streams/my/activities?view=personal&viewid=" + view + "&filter=files"));
        }

        [Fact]
        public void SuggestedFeedShowsWhatIsNotFollowedAndMarksItReadWhenNothingIsLeft()
        {
            // me belongs to a group that has one suggestion of two feeds, other's feed and team.
            // Because me already follows team, only other should be offered.
            Person me = person("suggest"), other = person("suggested");
            Guid group = Guid.NewGuid(), suggestion = Guid.NewGuid(), team = stream("n10suggestedteam", groupType, out _);
            add("SecurityGroup", group, "Suggested", 1);
            add("GroupMember", group, me.Id);
            add("SuggestedFeed", suggestion, group, other.FeedId);
            add("SuggestedFeed", suggestion, group, team);
            follow(me.Id, team);
            var html = get(me.Client, "/Fragments/SuggestedFeed");
            contains(html, "\"Follow " + other.Name, suggestion.ToString());
            Assert.DoesNotContain("n10suggestedteam", html);
            follow(me.Id, other.FeedId);
            // Once me follows other as well, nothing is left to suggest. The fragment answers
            // "None" and records a SuggestedFeedRead row for the suggestion and account.
            Assert.Equal("None", get(me.Client, "/Fragments/SuggestedFeed"));
            Assert.NotNull(site.Database.Scalar("SELECT 1 FROM SuggestedFeedRead WHERE SuggestedFeedId = @p0 AND AccountId = @p1", suggestion, me.Id));
            // An anonymous client gets a redirect whose Location points at the login page instead
            // of the fragment.
            Assert.Contains("Login", site.NewClient().GetAsync("/Fragments/SuggestedFeed").Result.Headers.Location.OriginalString);
        }

        [Fact]
        public void EditSuggestedFeedShowsTheSuggestionToAdministrators()
        {
            var admin = person("admin");
            // The administrator flag is set after this user signed in, and the requests below
            // still expect administrator access.
            site.Database.Execute("UPDATE Account SET IsAdministrator = 1 WHERE AccountId = @p0", admin.Id);
            var suggestion = Guid.NewGuid();
            add("SuggestedFeed", suggestion, Guid.NewGuid(), admin.FeedId);
            // The suggested feed is rendered as a checked box. An unknown suggestion id gives 404,
            // and a non-administrator gets 403 even for an existing suggestion.
            Assert.Contains("value=\"" + admin.FeedId + "\" checked", get(admin.Client, "/Fragments/EditSuggestedFeed/" + suggestion));
            Assert.Equal(HttpStatusCode.NotFound, status(admin.Client, "/Fragments/EditSuggestedFeed/" + Guid.NewGuid()));
            Assert.Equal(HttpStatusCode.Forbidden, status(person("plain").Client, "/Fragments/EditSuggestedFeed/" + suggestion));
        }

        [Fact]
        public void FollowerStatsCountAccountsGroupsAndTagsAndAreKeptInTheCache()
        {
            Person me = person("stats"), fan = person("fan");
            // topic is a tag whose List row, listId, later takes team as a member through
            // ListFeed.
            Guid team = stream("n10statsteam", groupType, out _), listId, topic = stream("n10statstag", tagType, out listId);
            follow(fan.Id, me.FeedId);
            follow(me.Id, team);
            add("Activity (Id, Type, FeedId, PostedById, PostedUtc)", Guid.NewGuid(), "Status", team, me.Id, DateTime.UtcNow);
            add("ListFeed", listId, team);
            var stats = "/Fragments/FollowerStats?feedId=";
            // For me's personal feed, the one update is the status me posted in team, the follower
            // is fan and the followed feed is team.
            contains(get(fan.Client, stats + me.FeedId), "1 updates", "1 followers", "1 following");
            var html = get(fan.Client, stats + team);
            contains(html, "1 updates", "1 followers");
            // A group's stats show updates and followers but no following count.
            Assert.DoesNotContain("following", html);
            // A tag has no posts or followers here; its single "following" is team, the feed
            // listed under it.
            contains(get(fan.Client, stats + topic), "0 updates", "0 followers", "1 following");
            follow(fan.Id, team);
            // Still 1 although fan now follows team as well: the count from the earlier request is
            // expected to be served from the cache.
            Assert.Contains("1 followers", get(fan.Client, stats + team));
            var hidden = stream("n10statshidden", groupType, out _);
            site.Database.Execute("UPDATE Page SET IsBrowsable = 0 WHERE FeedId = @p0", hidden);
            follow(fan.Id, hidden);
            // fan follows me's feed, team and the non-browsable page: 3 when fan views its own
            // stats, but 2 when me views them, because the hidden page is left out for others.
            Assert.Contains("3 following", get(fan.Client, stats + fan.FeedId));
            Assert.Contains("2 following", get(me.Client, stats + fan.FeedId));
        }

        [Fact]
        public void MembershipShowsTheTagsOfAStreamWithTheirTrees()
        {
            Person me = person("member"), other = person("visitor");
            Guid parentId, childId, child = stream("n10cs", tagType, out childId), team = stream("n10memberteam", groupType, out _);
            stream("n10lang", tagType, out parentId);
            // Makes n10lang the parent of n10cs, so the membership fragment draws the tag as the
            // path #n10lang/#n10cs.
            site.Database.Execute("UPDATE List SET ParentId = @p0 WHERE Id = @p1", parentId, childId);
            add("ListFeed", childId, me.FeedId);
            add("ListFeed", childId, team);
            var html = get(me.Client, "/Fragments/ListMembership?streamId=" + me.FeedId);
            Assert.Matches("#n10lang</a>/<a [^>]*>#n10cs", html);
            Assert.Contains("Add tag", html);
            // The "Add tag" link is expected only for the feed's own owner, not for a visitor.
            Assert.DoesNotContain("Add tag", get(other.Client, "/Fragments/ListMembership?streamId=" + me.FeedId));
            Assert.Contains("#n10cs", get(other.Client, "/streams/" + team + "/activities"));
            var activity = Guid.NewGuid();
            add("Activity (Id, Type, FeedId, PostedById, PostedUtc)", activity, "Status", me.FeedId, me.Id, DateTime.UtcNow);
            add("Mention", activity, child);
            // A Mention linking me's activity to the tag feed makes me's stream say it knows about
            // that tag.
            Assert.Matches("Knows about <a [^>]*>#n10cs", get(other.Client, "/streams/" + me.FeedId + "/activities"));
            // The subscription is stored against the tag's List id, so the phrase fragment lists
            // the tag as following the phrase.
            add("SearchSubscription", Guid.NewGuid(), childId, "n10generics");
            Assert.Matches("Tags following &quot;n10generics&quot;</h3>\\s*<a [^>]*>#n10cs", get(me.Client, "/Fragments/PhraseSubscription?phrase=n10generics"));
            // The phrase N10CS, in upper case, still yields a tag paragraph linking to the n10cs
            // feed.
            Assert.Contains("<p class=\"tag\"><a href=\"/streams/" + child, get(me.Client, "/Fragments/PhraseSubscription?phrase=N10CS"));
        }

        [Fact]
        public void SubscriptionsOfferToFollowOrUnfollowButNotOnesOwnOrToCustomers()
        {
            // customer is created as a non-employee, and the subscription fragment is expected to
            // be empty for such a viewer.
            Person me = person("subscriber"), other = person("followed"), customer = person("subcustomer", false);
            follow(me.Id, other.FeedId);
            var url = "/Fragments/StreamSubscription?feedId=";
            Assert.Contains("\"Unfollow " + other.Name, get(me.Client, url + other.FeedId));
            Assert.Contains("\"Follow " + me.Name, get(other.Client, url + me.FeedId));
            // On one's own feed the fragment renders nothing beyond whitespace.
            Assert.Equal("", get(me.Client, url + me.FeedId).Trim());
            Assert.Equal("", get(customer.Client, url + other.FeedId).Trim());
            Assert.Contains("\"Unfollow " + other.Name, get(me.Client, "/streams/" + other.FeedId + "/activities"));
            // Groups offer "Join" where people and tags offer "Follow".
            Assert.Contains("\"Join n10subteam", get(me.Client, "/streams/" + stream("n10subteam", groupType, out _) + "/activities"));
            Assert.Contains("\"Follow n10subtag", get(me.Client, "/streams/" + stream("n10subtag", tagType, out _) + "/activities"));
            // A phrase subscription keyed by me's account id shows Unfollow to me and Follow to
            // anyone else.
            add("SearchSubscription", Guid.NewGuid(), me.Id, "n10phrase");
            Assert.Contains("\"Unfollow &quot;n10phrase", get(me.Client, "/Fragments/PhraseSubscription?phrase=n10phrase"));
            Assert.Contains("\"Follow &quot;n10phrase", get(other.Client, "/Fragments/PhraseSubscription?phrase=n10phrase"));
        }

        [Fact]
        public void FollowersAndFollowingListPeopleTagsPagesSystemsAndSearches()
        {
            Person me = person("star"), fan = person("starfan");
            Guid tagId, topic = stream("n10startag", tagType, out tagId), team = stream("n10starteam", groupType, out _);
            // A Custom-typed stream is stored as a Page by stream and stands in the lists for the
            // systems named in the test.
            var item = stream("n10staritem", DatabaseConstants.EntityTypes.Custom, out _);
            follow(fan.Id, me.FeedId);
            foreach (var feed in new[] { team, item, topic, fan.FeedId })
                follow(me.Id, feed);
            // Listing me and team under the tag makes the tag appear among me's followers and
            // gives it something it follows.
            add("ListFeed", tagId, me.FeedId);
            add("ListFeed", tagId, team);
            add("SearchSubscription", Guid.NewGuid(), me.Id, "n10mysearch");
            add("SearchSubscription", Guid.NewGuid(), tagId, "n10tagsearch");
            var html = get(fan.Client, "/streams/" + me.FeedId + "/activities");
            var following = html.IndexOf(me.Name + " follows");
            // Takes the text from "Followers of" up to "<name> follows", so the followers section
            // must come first; a missing heading would make IndexOf return -1 and Substring throw.
            var followers = html.Substring(html.IndexOf("Followers of"), following - html.IndexOf("Followers of"));
            contains(followers, fan.Name, "#n10startag");
            contains(html.Substring(following), fan.Name, "#n10startag", "n10starteam", "n10staritem", "n10mysearch");
            html = get(fan.Client, "/streams/" + topic + "/activities");
            // On the tag's page, me follows it, and the tag follows team and its phrase
            // subscription.
            contains(html.Substring(html.IndexOf("Followers of")), me.Name, "n10startag follows", "n10starteam", "n10tagsearch");
        }

        [Fact]
        public void StreamTooltipTellsAboutTheStreamUnlessItIsOnesOwn()
        {
            Person me = person("tipper"), customer = person("tipcustomer", false);
            var closed = stream("n10closed", groupType, out _);
            // With every FeedAccess row removed, the group is reachable by nobody, and the tooltip
            // is expected to say "no access".
            site.Database.Execute("DELETE FROM FeedAccess WHERE FeedId = @p0", closed);
            follow(me.Id, customer.FeedId);
            var tip = "/Fragments/StreamTooltip?uniqueId=" + Guid.Empty + "&streamId=";
            // me follows the customer, so the tooltip marks the name as a customer and shows that
            // me is following.
            contains(get(me.Client, tip + customer.FeedId), customer.Name + "</b> (customer)", "Following");
            Assert.Contains("no access", get(me.Client, tip + closed));
            Assert.Equal("", get(me.Client, tip + me.FeedId).Trim());
            // One's own feed yields an empty tooltip, and so does a client that has not signed in.
            Assert.Equal("", get(site.NewClient(), tip + me.FeedId).Trim());
        }
    }
}
