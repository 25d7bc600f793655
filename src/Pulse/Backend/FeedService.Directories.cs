using System;
using System.Collections.Generic;
using System.Linq;
using Nordetra.Security;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// The directories of groups and tags, and what the settings of a stream show.
    /// </summary>
    public partial class FeedService
    {
        /// <summary>
        /// A directory page of the rows of the table (or alias) that meet the condition, whose parameters start at @p1 (@p0 is the
        /// signed-in account): only the followed ones for Following, the most followed or else the newest first, skip counting
        /// pages of take rows; total gets the number of rows that meet the condition.
        /// </summary>
        internal static List<T> Directory<T>(Database database, string from, string table, string condition, EntityListViewType view, int take, int skip, out int total,
            Func<string, object[], List<T>> query, params object[] args)
        {
            var account = PulseContext.Current.SecurityContext.Account;
            // @p0 is always the signed-in account, or Guid.Empty when no one is signed in. The
            // caller's args therefore start at @p1. For example, FindPages passes the search text
            // as @p1 and the context account as @p2.
            args = new object[] { account == null ? Guid.Empty : account.Id }.Concat(args).ToArray();
            if (view == EntityListViewType.Following)
                condition += " AND " + table + ".FeedId IN (SELECT FeedId FROM Subscription WHERE AccountId = @p0)";
            // The count uses the same condition and args as the page query, so total covers every
            // page rather than just the one returned.
            total = Convert.ToInt32(database.Scalar("SELECT COUNT(*) FROM " + from + " WHERE " + condition, args));
            // Top sorts by the number of subscriptions to each row's feed. Every other view sorts
            // by rowid, so the latest inserted rows come first.
            return query("WHERE " + condition + " ORDER BY " + (view == EntityListViewType.Top ? "(SELECT COUNT(*) FROM Subscription s WHERE s.FeedId = " + table + ".FeedId) DESC" : table + ".rowid DESC") +
                Limit(take, skip), args);
        }

        public object GetTotalBrowsablePageCount(object context, string searchText)
        {
            // Only browsable pages are counted. The text is wrapped in % on both sides so it
            // matches anywhere in the name.
            return Convert.ToInt32(database.Scalar("SELECT COUNT(*) FROM Page WHERE IsBrowsable = 1 AND Name LIKE @p0", "%" + searchText + "%"));
        }

        /// <summary>
        /// The pages whose name has the text: browsable ones and those the context account may read.
        /// </summary>
        public List<PageSummary> FindPages(string searchText, Account context, out int total, int take, int skip, EntityListViewType viewType = EntityListViewType.New)
        {
            // ReachableFeeds(2, ...) must point at the parameter that holds the context account.
            // The Like text takes @p1 and the account takes @p2.
            return Directory(database, "Page", "Page", "Name LIKE @p1 AND (IsBrowsable = 1 OR FeedId IN (" + ReachableFeeds(2, AccessLevel.Read) + "))", viewType, take, skip, out total,
                (clause, args) => findPages(clause, args), Like(searchText), context == null ? Guid.Empty : context.Id).ToList<PageSummary>();
        }

        public List<ListSummary> ListLists(out int total, EntityListViewType viewType, int take, int skip)
        {
            // An always-true condition lets Directory append " AND ..." for the Following view.
            return lists("1 = 1", viewType, take, skip, out total);
        }

        /// <summary>
        /// Employees create groups and tags.
        /// </summary>
        public bool CanCreatePages()
        {
            return PulseContext.Current.SecurityContext.CanViewPublicContent;
        }

        public bool CanCreateLists()
        {
            return PulseContext.Current.SecurityContext.CanViewPublicContent;
        }

        /// <summary>
        /// Who may reach the stream: a group or an account with its level for each FeedAccess row.
        /// </summary>
        public Access GetStreamAccess(IHasFeed stream)
        {
            var access = new Access();
            var accounts = Pulse.Web.Backend.Current.Accounts;
            foreach (var row in database.Query("SELECT PrincipalId, AccessLevel FROM FeedAccess WHERE FeedId = @p0 ORDER BY AccessLevel",
                reader => new KeyValuePair<Guid, int>(new Guid((string)reader["PrincipalId"]), Convert.ToInt32(reader["AccessLevel"])), stream.FeedId))
                access.PrincipalAccess.Add(new PrincipalAccess((ISecurityPrincipal)accounts.GetGroup(row.Key) ?? accounts.GetAccount(row.Key), (AccessLevel)row.Value));
            return access;
        }

        /// <summary>
        /// An account's stream is public when all users may reach it.
        /// </summary>
        public bool IsPublic(Account account)
        {
            // Any FeedAccess row for the all-users group counts, whatever its level.
            return database.Scalar("SELECT 1 FROM FeedAccess WHERE FeedId = @p0 AND PrincipalId = @p1", account.FeedId, DatabaseConstants.GroupIds.AllUsers) != null;
        }

        public DomainSecurity GetDomainSecurity(IFeed feed)
        {
            var providerId = database.Scalar("SELECT DomainSecurityProviderId FROM DomainSecurity WHERE FeedId = @p0", feed.FeedId) as string;
            // A feed with no DomainSecurity row gives null.
            return providerId == null ? null : new DomainSecurity { DomainSecurityProviderId = new Guid(providerId) };
        }

        /// <summary>
        /// A system's feed is a page under a system.
        /// </summary>
        public bool IsSystemFeed(Guid feedId)
        {
            // True only when the page's parent feed has the System entity type. A feed that isn't
            // a page never matches.
            return database.Scalar("SELECT 1 FROM Page p JOIN Feed f ON f.FeedId = p.ParentFeedId WHERE p.FeedId = @p0 AND f.EntityTypeId = @p1", feedId, DatabaseConstants.EntityTypes.System) != null;
        }

        /// <summary>
        /// The URL that the activities of the feed filter come from, or null.
        /// </summary>
        public object GetFeedSource(Guid feedFilterId)
        {
            return database.Scalar("SELECT Url FROM FeedSource WHERE FeedFilterId = @p0", feedFilterId);
        }

        public object GetListParent(ListSummary list)
        {
            return findList("WHERE Id = (SELECT ParentId FROM List WHERE Id = @p0)", list.Id);
        }

        public object ListListChildren(ListSummary list)
        {
            return database.Query(listColumns + "WHERE ParentId = @p0 ORDER BY Name", readList, list.Id);
        }

        private List<ListSummary> lists(string condition, EntityListViewType viewType, int take, int skip, out int total, params object[] args)
        {
            // values go to the query unchanged, so @p0 in a list condition is the signed-in
            // account and the caller's args begin at @p1.
            return Directory(database, "List", "List", condition, viewType, take, skip, out total, (clause, values) => database.Query(listColumns + clause, readList, values), args).ToList<ListSummary>();
        }
    }
}
