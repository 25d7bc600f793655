using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Nordetra;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// The directories of people and systems, org charts and what the settings of an account show.
    /// </summary>
    public partial class AccountService
    {
        /// <summary>
        /// The people whose name or e-mail address has the text.
        /// </summary>
        public List<UserAccount> FindUsers(string searchText, out int total, bool a, bool? b = null, bool c = false, int take = 10, int skip = 0)
        {
            // @p2 is the search pattern, which directory passes after the entity type.
            return directory(DatabaseConstants.EntityTypes.User, "(a.DisplayName LIKE @p2 OR a.EmailAddress LIKE @p2)", EntityListViewType.New, take, skip, out total, FeedService.Like(searchText)).OfType<UserAccount>().ToList();
        }

        public List<UserAccount> ListUsers(out int total, EntityListViewType viewType, bool a, bool b, bool c, int take, int skip)
        {
            // directory always appends " AND " plus the condition, so "1 = 1" stands for no extra
            // filter.
            return directory(DatabaseConstants.EntityTypes.User, "1 = 1", viewType, take, skip, out total).OfType<UserAccount>().ToList();
        }

        public List<SystemAccount> FindSystems(string searchText, out int total, int take = 10, int skip = 0)
        {
            return directory(DatabaseConstants.EntityTypes.System, "a.DisplayName LIKE @p2", EntityListViewType.New, take, skip, out total, FeedService.Like(searchText)).OfType<SystemAccount>().ToList();
        }

        public List<SystemAccount> ListSystems(out int total, EntityListViewType viewType, int take, int skip)
        {
            return directory(DatabaseConstants.EntityTypes.System, "1 = 1", viewType, take, skip, out total).OfType<SystemAccount>().ToList();
        }

        public bool CanCreateSystems()
        {
            return PulseContext.Current.SecurityContext.IsAdministrator;
        }

        /// <summary>
        /// The account's node of the org chart (table Manager): its managers above it, the people it manages below it.
        /// </summary>
        public object GetOrgChart(Account account)
        {
            // Returns the account's own node, not the root. Children are its direct reports
            // ordered by name, and callers walk Parent to reach the top.
            var node = new TreeNode<Account>(account);
            foreach (var report in accounts("SELECT m.AccountId FROM Manager m JOIN Account a ON a.AccountId = m.AccountId WHERE m.ManagerId = @p0 ORDER BY a.DisplayName", account.Id))
                node.Children.Add(new TreeNode<Account>(report) { Parent = node });
            // Each account needs at most one Manager row, or the subquery returns several values.
            // The rows must not form a cycle, or this loop never ends.
            for (var current = node; ; current = current.Parent)
            {
                var manager = queryAccount("a.AccountId = (SELECT ManagerId FROM Manager WHERE AccountId = @p0)", current.Value.Id);
                if (manager == null)
                    return node;
                current.Parent = new TreeNode<Account>(manager);
                // Each ancestor gets only the chain node as a child, not its other reports.
                current.Parent.Children.Add(current);
            }
        }

        /// <summary>
        /// Whether the signed-in user gets his notifications by e-mail.
        /// </summary>
        public object GetMyNotificationSetting()
        {
            return GetNotificationSetting(PulseContext.Current.SecurityContext.Account.Id);
        }

        /// <summary>
        /// Whether the account gets its notifications by e-mail (yes unless table NotificationSetting says no).
        /// </summary>
        public bool GetNotificationSetting(Guid accountId)
        {
            // Only a row with Email = 0 turns e-mail off, so an account without a row gets true.
            return database.Scalar("SELECT 1 FROM NotificationSetting WHERE AccountId = @p0 AND Email = 0", accountId) == null;
        }

        /// <summary>
        /// With account sync on, an account without a built-in login comes from the directory.
        /// </summary>
        public bool AccountIsSyncronized(Account account)
        {
            // Any AccountProvider/Id link whose key equals a Login user name makes this false.
            return SyncEnabled && database.Scalar("SELECT 1 FROM ExternalSystemLink e JOIN Login l ON l.UserName = e.ExternalKey WHERE e.AccountId = @p0 AND e.ExternalSystem = 'AccountProvider/Id'", account.Id) == null;
        }

        /// <summary>
        /// The system's certificate: the row of table Certificate named by the account's id, or null.
        /// </summary>
        public X509Certificate2 GetSystemCertificate(SystemAccount account)
        {
            var data = database.Scalar("SELECT Data FROM Certificate WHERE Name = @p0", account.Id) as byte[];
            // The X509Certificate2 constructor throws when the stored bytes are not a readable
            // certificate.
            return data == null ? null : new X509Certificate2(data);
        }

        /// <summary>
        /// Lists enabled accounts of one entity type, plus the caller's condition. The entity type
        /// comes first in the arguments, ahead of the caller's values. The matching accounts are
        /// loaded again by id from the clause that FeedService.Directory builds.
        /// </summary>
        private List<Account> directory(Guid entityType, string condition, EntityListViewType viewType, int take, int skip, out int total, params object[] args)
        {
            const string from = "Account a JOIN Feed f ON f.FeedId = a.FeedId";
            return FeedService.Directory(database, from, "a", "f.EntityTypeId = @p1 AND a.Disabled = 0 AND " + condition, viewType, take, skip, out total,
                (clause, values) => accounts("SELECT a.AccountId FROM " + from + " " + clause, values), new object[] { entityType }.Concat(args).ToArray());
        }
    }
}
