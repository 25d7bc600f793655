using System;
using System.Linq;

namespace Pulse.Backend
{
    /// <summary>
    /// An account's follower stats: its updates, its followers and the streams it follows (hidden pages only for itself).
    /// </summary>
    public partial class AccountService
    {
        public FollowerStats GetAccountFollowerStats(Guid accountId, bool self)
        {
            return database.Query("SELECT (SELECT COUNT(*) FROM Activity WHERE PostedById = a.AccountId AND ParentId IS NULL), (SELECT COUNT(*) FROM Subscription WHERE FeedId = a.FeedId), " +
                "(SELECT COUNT(*) FROM Subscription WHERE AccountId = a.AccountId AND (@p1 OR FeedId NOT IN (SELECT FeedId FROM Page WHERE IsBrowsable = 0))) FROM Account a WHERE a.AccountId = @p0",
                reader => new FollowerStats { Updates = Convert.ToInt32(reader[0]), Followers = Convert.ToInt32(reader[1]), Following = Convert.ToInt32(reader[2]) }, accountId, self).FirstOrDefault();
        }
    }
}
