using System;
using System.Collections.Generic;
using System.Linq;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// Finding enabled users and systems by name or e-mail address.
    /// </summary>
    public partial class AccountService
    {
        public List<UserAccount> FindUsers(string searchText, out int total, bool a, bool? b = null, bool c = false, int take = 10, int skip = 0)
        {
            return findAccounts(DatabaseConstants.EntityTypes.User, searchText, out total, take, skip).Cast<UserAccount>().ToList();
        }
        public List<SystemAccount> FindSystems(string searchText, out int total, int take = 10, int skip = 0)
        {
            return findAccounts(DatabaseConstants.EntityTypes.System, searchText, out total, take, skip).Cast<SystemAccount>().ToList();
        }

        private List<Account> findAccounts(Guid entityType, string searchText, out int total, int take, int skip)
        {
            var from = " FROM Account a JOIN Feed f ON f.FeedId = a.FeedId WHERE f.EntityTypeId = @p0 AND a.Disabled = 0 AND (a.DisplayName LIKE @p1 OR a.EmailAddress LIKE @p1) ";
            total = Convert.ToInt32(database.Scalar("SELECT COUNT(*)" + from, entityType, FeedService.Like(searchText)));
            return database.Query("SELECT " + accountColumns + from + "ORDER BY a.DisplayName" + FeedService.Limit(take, skip), readAccount, entityType, FeedService.Like(searchText));
        }
    }
}
