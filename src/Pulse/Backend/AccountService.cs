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
        public object ListAccountSuggestions() { throw new NotImplementedException(); }
        public object ListAccountSuggestionsForList(Guid listId) { throw new NotImplementedException(); }
        public object ListAccountSuggestionsForQuestions() { throw new NotImplementedException(); }
        public object ListListSuggestionsForQuestions() { throw new NotImplementedException(); }
        public object GetBadgesAwarded(Account account) { throw new NotImplementedException(); }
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
    }
}
