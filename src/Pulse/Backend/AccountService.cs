using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nordetra;
using Nordetra.Security;
using Nordetra.Identity.Synchronization;
using Pulse.Data;
using Pulse.Import;

namespace Pulse.Backend
{
    public class AccountService
    {
        private readonly Database database;

        public AccountService(Database database)
        {
            this.database = database;
        }

        public string GetHostSiteUrl()
        {
            return Pulse.Web.Backend.Current.Settings.GetSettings().HostSiteUrl;
        }

        public IEnumerable<ExternalSystemLink> ListExternalSystemLinksForAccount(Guid accountId) { throw new NotImplementedException(); }
        public IEnumerable<ExternalSystemLink> ListExternalSystemLinksForAccount(Account account) { throw new NotImplementedException(); }
        public Account GetAccount(Guid id, bool? x = null) { throw new NotImplementedException(); }
        public Account GetAccountByFeed(Guid feedId) { throw new NotImplementedException(); }
        public Account GetAccountByLogin(string userName) { throw new NotImplementedException(); }
        public Account GetAccountByInviteCode(string code) { throw new NotImplementedException(); }
        public Account GetLinkedAccount(string externalSystem, string key, Guid authenticationProviderId) { throw new NotImplementedException(); }
        public void SendResetPasswordEmail(Account account) { throw new NotImplementedException(); }
        public void UpdateInternalLogin(string userName, string password) { throw new NotImplementedException(); }
        public bool IsInvitePending(UserAccount account) { throw new NotImplementedException(); }
        public bool CanViewPublicContent(Account account) { throw new NotImplementedException(); }
        public bool CanViewPublicContent(Guid accountId) { throw new NotImplementedException(); }
        public bool CanCreateSystems() { throw new NotImplementedException(); }
        /// <summary>
        /// The most followed people whom the signed-in user does not follow yet.
        /// </summary>
        public object ListAccountSuggestions()
        {
            var account = PulseContext.Current.SecurityContext.Account;
            return database.Query("SELECT FeedId FROM Feed f WHERE EntityTypeId = @p0 AND FeedId <> @p1 AND FeedId NOT IN (SELECT FeedId FROM Subscription WHERE AccountId = @p2) " +
                "ORDER BY (SELECT COUNT(*) FROM Subscription s WHERE s.FeedId = f.FeedId) DESC LIMIT 5",
                reader => (string)reader["FeedId"], DatabaseConstants.EntityTypes.User, account.FeedId, account.Id).Select(feedId => GetAccountByFeed(new Guid(feedId))).ToList();
        }
        /// <summary>
        /// The people who post most to the tag or mention it most.
        /// </summary>
        public object ListAccountSuggestionsForList(Guid listId)
        {
            return accounts("SELECT a.PostedById FROM Activity a JOIN List l ON l.Id = @p0 WHERE a.FeedId = l.FeedId OR a.Id IN (SELECT ActivityId FROM Mention WHERE FeedId = l.FeedId) " +
                "GROUP BY a.PostedById ORDER BY COUNT(*) DESC LIMIT 3", listId);
        }
        /// <summary>
        /// The people who answer most.
        /// </summary>
        public object ListAccountSuggestionsForQuestions()
        {
            return accounts("SELECT PostedById FROM Activity WHERE Type = 'Answer' GROUP BY PostedById ORDER BY COUNT(*) DESC LIMIT 3");
        }
        /// <summary>
        /// The tags that questions mention most.
        /// </summary>
        public object ListListSuggestionsForQuestions()
        {
            return database.Query("SELECT l.Id FROM List l JOIN Mention m ON m.FeedId = l.FeedId JOIN Activity a ON a.Id = m.ActivityId WHERE a.Type = 'Question' GROUP BY l.Id ORDER BY COUNT(*) DESC LIMIT 3",
                reader => (string)reader["Id"]).Select(listId => Pulse.Web.Backend.Current.Feeds.GetList(new Guid(listId))).ToList();
        }
        public object GetBadgesAwarded(Account account)
        {
            return database.Query("SELECT Name FROM Badge WHERE AccountId = @p0 ORDER BY AwardedUtc", reader => (string)reader["Name"], account.Id);
        }
        public object GetOrgChart(Account account) { throw new NotImplementedException(); }
        public Group GetGroup(Guid groupId) { throw new NotImplementedException(); }
        public IEnumerable<Group> ListGroups() { throw new NotImplementedException(); }
        public object GetMyNotificationSetting() { throw new NotImplementedException(); }
        public bool AccountIsSyncronized(Account account) { throw new NotImplementedException(); }
        public System.Security.Cryptography.X509Certificates.X509Certificate2 GetSystemCertificate(SystemAccount account) { throw new NotImplementedException(); }
        public System.Security.Cryptography.X509Certificates.X509Certificate2 GetRootCertificate() { throw new NotImplementedException(); }
        public void ImportUsers(CsvData userData, bool sendInvite, string message) { throw new NotImplementedException(); }
        public bool SyncEnabled { get; set; }
        public TimeSpan SyncTaskPeriod { get; set; }
        public List<UserAccount> FindUsers(string searchText, out int total, bool a, bool? b = null, bool c = false, int take = 10, int skip = 0) { throw new NotImplementedException(); }
        public List<UserAccount> ListUsers(out int total, EntityListViewType viewType, bool a, bool b, bool c, int take, int skip) { throw new NotImplementedException(); }
        public List<SystemAccount> FindSystems(string searchText, out int total, int take = 10, int skip = 0) { throw new NotImplementedException(); }
        public List<SystemAccount> ListSystems(out int total, EntityListViewType viewType, int take, int skip) { throw new NotImplementedException(); }
        public FollowerStats GetAccountFollowerStats(Guid accountId, bool x) { throw new NotImplementedException(); }

        private List<Account> accounts(string accountIdsSql, params object[] args)
        {
            return database.Query(accountIdsSql, reader => reader.GetString(0), args).Select(accountId => GetAccount(new Guid(accountId))).ToList();
        }
    }
}
