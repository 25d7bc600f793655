/*
 * Answers who follows what. Subscription rows link accounts to feeds, ListFeed rows link tags
 * (lists) to member feeds, and SearchSubscription rows give accounts or tags saved phrases.
 * Follower counts and suggested feeds also come from these tables. Most methods pass a WHERE
 * fragment to the private lists or people helpers. These splice it into a fixed query with
 * arguments numbered from @p0. People are resolved one by one through the account service, and
 * tags are read by listColumns and readList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nordetra;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// Followers and following (Subscription), tag membership (ListFeed), search subscriptions, follower stats and suggested feeds.
    /// </summary>
    public partial class FeedService
    {
        /// <summary>
        /// Updates counts only top-level activities (ParentId IS NULL) on the page's feed,
        /// Followers counts Subscription rows and Following is fixed at 0; an unknown page id gives
        /// null.
        /// </summary>
        public FollowerStats GetPageFollowerStats(Guid pageId)
        {
            return database.Query("SELECT (SELECT COUNT(*) FROM Activity WHERE FeedId = p.FeedId AND ParentId IS NULL), (SELECT COUNT(*) FROM Subscription WHERE FeedId = p.FeedId) FROM Page p WHERE p.Id = @p0",
                reader => new PageFollowerStats(Convert.ToInt32(reader[0]), Convert.ToInt32(reader[1]), 0), pageId).FirstOrDefault();
        }
        public ListFollowerStats GetListFollowerStats(Guid listId)
        {
            // Updates also counts top-level activities that mention the tag's feed. Following adds
            // the member feeds to the saved search phrases, so a tag with 3 feeds and 2 phrases
            // reports 5.
            return database.Query("SELECT (SELECT COUNT(*) FROM Activity a WHERE a.ParentId IS NULL AND (a.FeedId = l.FeedId OR a.Id IN (SELECT ActivityId FROM Mention WHERE FeedId = l.FeedId))), " +
                "(SELECT COUNT(*) FROM Subscription WHERE FeedId = l.FeedId), (SELECT COUNT(*) FROM ListFeed WHERE ListId = l.Id) + (SELECT COUNT(*) FROM SearchSubscription WHERE SubscriberId = l.Id) FROM List l WHERE l.Id = @p0",
                reader => new ListFollowerStats { Updates = Convert.ToInt32(reader[0]), Followers = Convert.ToInt32(reader[1]), Following = Convert.ToInt32(reader[2]) }, listId).FirstOrDefault();
        }
        /// <summary>
        /// The suggestions for the signed-in account's groups that it has not marked read.
        /// </summary>
        public List<SuggestedFeed> ListNewSuggestedFeed()
        {
            // @p1 is the all-users group, so suggestions for everyone are included alongside the
            // account's own groups. DISTINCT is needed because one suggestion Id spans several
            // rows, one per feed. Each id then costs a further query in GetSuggestedFeed.
            return database.Query("SELECT DISTINCT Id FROM SuggestedFeed WHERE (GroupId = @p1 OR GroupId IN (SELECT GroupId FROM GroupMember WHERE AccountId = @p0)) AND Id NOT IN (SELECT SuggestedFeedId FROM SuggestedFeedRead WHERE AccountId = @p0)",
                reader => new Guid((string)reader["Id"]), PulseContext.Current.SecurityContext.Account.Id, DatabaseConstants.GroupIds.AllUsers).Select(GetSuggestedFeed).ToList();
        }
        public SuggestedFeed GetSuggestedFeed(Guid id)
        {
            // Every row sharing the suggestion Id is one of its feeds; with no rows the result is
            // null.
            var feeds = database.Query("SELECT FeedId FROM SuggestedFeed WHERE Id = @p0", reader => (IFeedFilter)new FeedFilter { FeedId = new Guid((string)reader["FeedId"]) }, id);
            return feeds.Count == 0 ? null : new SuggestedFeed { Id = id, Feeds = feeds };
        }
        public void MarkSuggestedFeedAsRead(Guid suggestedFeedId, Guid accountId)
        {
            // INSERT OR IGNORE makes marking a suggestion read again a no-op whenever the pair
            // clashes on a unique key, instead of an error.
            database.Execute("INSERT OR IGNORE INTO SuggestedFeedRead (SuggestedFeedId, AccountId) VALUES (@p0, @p1)", suggestedFeedId, accountId);
        }
        public List<UserAccount> ListUserFollowingForAccount(Guid accountId)
        {
            return people("SELECT AccountId FROM Account WHERE FeedId IN (SELECT FeedId FROM Subscription WHERE AccountId = @p0)", accountId);
        }
        /// <summary>
        /// The groups (else the other pages, those of systems) that the account follows; hidden ones only with all.
        /// </summary>
        public List<PageSummary> ListPageFollowingForAccount(Guid accountId, bool all, bool systems = false)
        {
            // With systems false, the clause (EntityTypeId = Group) <> false keeps group feeds;
            // with systems true it keeps every other page type. Non-browsable pages pass only when
            // all is true.
            return findPages("WHERE FeedId IN (SELECT s.FeedId FROM Subscription s JOIN Feed f ON f.FeedId = s.FeedId WHERE s.AccountId = @p0 AND (f.EntityTypeId = @p1) <> @p2) AND (IsBrowsable = 1 OR @p3) ORDER BY Name",
                accountId, DatabaseConstants.EntityTypes.Group, systems, all).ToList<PageSummary>();
        }
        public List<ListSummary> ListListFollowingForAccount(Guid accountId)
        {
            return lists("FeedId IN (SELECT FeedId FROM Subscription WHERE AccountId = @p0)", accountId);
        }
        public List<Subscription> ListMySubscriptions()
        {
            return database.Query("SELECT FeedId FROM Subscription WHERE AccountId = @p0", reader => new Subscription { FeedId = new Guid((string)reader["FeedId"]) }, PulseContext.Current.SecurityContext.Account.Id);
        }
        public object ListListFollowersForPhrase(string phrase)
        {
            // Returns the tags that hold a search subscription for exactly this phrase; tags are
            // subscribers here, as in withMembers.
            return lists("Id IN (SELECT SubscriberId FROM SearchSubscription WHERE Phrase = @p0)", phrase);
        }
        public List<ListSummary> ListListFollowersForAccount(Account account)
        {
            return listsHolding(account.FeedId);
        }
        public List<ListSummary> ListListFollowersForPage(Guid pageId)
        {
            // Resolves the page's feed inside SQL from the page id, while the PageSummary overload
            // uses the FeedId it already holds.
            return lists("Id IN (SELECT ListId FROM ListFeed WHERE FeedId = (SELECT FeedId FROM Page WHERE Id = @p0))", pageId);
        }
        public List<ListSummary> ListListFollowersForPage(PageSummary page)
        {
            return listsHolding(page.FeedId);
        }
        public object ListUserFollowersForAccount(Account account)
        {
            return followers(account);
        }
        public object ListUserFollowersForPage(PageSummary page)
        {
            return followers(page);
        }
        public object ListUserFollowersForList(ListSummary list)
        {
            return followers(list);
        }
        public bool HasSearchSubscription(string phrase)
        {
            // The subscriber is the signed-in account itself, and the phrase must match exactly.
            return database.Scalar("SELECT 1 FROM SearchSubscription WHERE SubscriberId = @p0 AND Phrase = @p1", PulseContext.Current.SecurityContext.Account.Id, phrase) != null;
        }
        public object ListSearchSubscriptions(Guid accountId)
        {
            return database.Query("SELECT Id, Phrase FROM SearchSubscription WHERE SubscriberId = @p0 ORDER BY Phrase",
                reader => new SearchSubscription(new Guid((string)reader["Id"]), (string)reader["Phrase"]), accountId);
        }
        public object GetListSummaryByName(string name)
        {
            return GetListByName(name);
        }
        public object GetListSummaryExpertiseByAccount(Guid accountId)
        {
            return ListListExpertiseByAccount(accountId);
        }
        /// <summary>
        /// The trees of the tags that hold the stream: the root of each one's line of parents.
        /// </summary>
        public IEnumerable<TreeNode<ListSummary>> GetTreeNodes(IHasFeed stream)
        {
            // For each tag that holds the stream, the tree node is walked up through Parent to its
            // root. Two tags under the same root therefore each yield that root.
            return listsHolding(stream.FeedId).Select(list =>
            {
                var node = GetTreeNode(list, false);
                while (node.Parent != null)
                    node = node.Parent;
                return node;
            }).ToList();
        }

        /// <summary>
        /// A null list is passed through unchanged; otherwise its member feeds and its search
        /// phrases are loaded, with phrases sorted alphabetically.
        /// </summary>
        private ListDetail withMembers(ListDetail list)
        {
            if (list != null)
            {
                list.Feeds = database.Query("SELECT FeedId FROM ListFeed WHERE ListId = @p0", reader => (IFeedFilter)new FeedFilter { FeedId = new Guid((string)reader["FeedId"]) }, list.Id);
                list.Searches = database.Query("SELECT Phrase FROM SearchSubscription WHERE SubscriberId = @p0 ORDER BY Phrase", reader => (string)reader["Phrase"], list.Id);
            }
            return list;
        }

        private List<ListSummary> listsHolding(Guid feedId)
        {
            return lists("Id IN (SELECT ListId FROM ListFeed WHERE FeedId = @p0)", feedId);
        }

        private List<ListSummary> lists(string where, params object[] args)
        {
            return database.Query(listColumns + "WHERE " + where + " ORDER BY Name", reader => (ListSummary)readList(reader), args);
        }

        private List<UserAccount> followers(IHasFeed stream)
        {
            return people("SELECT AccountId FROM Subscription WHERE FeedId = @p0", stream.FeedId);
        }

        private List<UserAccount> people(string accountIdsSql, params object[] args)
        {
            // The inner SQL becomes the IN subquery, and accounts are sorted by DisplayName before
            // each is fetched separately. OfType drops any null or non-UserAccount result.
            return database.Query("SELECT AccountId FROM Account WHERE AccountId IN (" + accountIdsSql + ") ORDER BY DisplayName", reader => new Guid((string)reader["AccountId"]), args)
                .Select(id => Pulse.Web.Backend.Current.Accounts.GetAccount(id)).OfType<UserAccount>().ToList();
        }
    }
}
