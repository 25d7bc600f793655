using System;
using System.Collections.Generic;
using System.Linq;

namespace Pulse.Backend
{
    /// <summary>
    /// Finding pages and tags by name, among those the account reaches (for tags, when one is given); skip counts pages of take rows, as the callers pass it.
    /// </summary>
    public partial class FeedService
    {
        public List<ListSummary> FindLists(string searchText, out int total, Guid? accountId = null, int take = 10, int skip = 0)
        {
            var where = "WHERE Name LIKE @p1 " + (accountId == null ? "" : "AND FeedId IN (" + ReachableFeeds(0, AccessLevel.Read) + ") ");
            total = Convert.ToInt32(database.Scalar("SELECT COUNT(*) FROM List " + where, accountId, Like(searchText)));
            return database.Query(listColumns + where + "ORDER BY Name" + Limit(take, skip), readList, accountId, Like(searchText)).ToList<ListSummary>();
        }

        internal static string Like(string searchText)
        {
            return "%" + (searchText ?? "").Trim().TrimStart('@', '#') + "%";
        }

        internal static string Limit(int take, int skip)
        {
            return " LIMIT " + take + " OFFSET " + (skip * take);
        }
    }
}
