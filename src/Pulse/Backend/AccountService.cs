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
        public IEnumerable<Group> ListGroups()
        {
            return Pulse.Web.Backend.Current.Database.Query("SELECT Id, Name, CanViewPublicContent FROM \"Group\" ORDER BY Name",
                x => new Group { Id = Guid.Parse(x.GetString(0)), Name = x.GetString(1), CanViewPublicContent = Convert.ToBoolean(x[2]) });
        }

        public object GetMyNotificationSetting() { throw new NotImplementedException(); }
        public bool AccountIsSyncronized(Account account) { throw new NotImplementedException(); }
        public System.Security.Cryptography.X509Certificates.X509Certificate2 GetSystemCertificate(SystemAccount account) { throw new NotImplementedException(); }

        /// <summary>
        /// The site's root certificate (row Root of table Certificate), or null when the site has none.
        /// </summary>
        public System.Security.Cryptography.X509Certificates.X509Certificate2 GetRootCertificate()
        {
            var data = Pulse.Web.Backend.Current.Database.Scalar("SELECT Data FROM Certificate WHERE Name = 'Root'") as byte[];
            return data == null ? null : new System.Security.Cryptography.X509Certificates.X509Certificate2(data);
        }

        /// <summary>
        /// Creates or updates (by UserName, the built-in login) an account for each row of columns DisplayName,
        /// EmailAddress and UserName. A new account waits for its invitation code, which is mailed to it with
        /// the message when sendInvite is set. A file with a missing column or value changes nothing.
        /// </summary>
        public void ImportUsers(CsvData userData, bool sendInvite, string message)
        {
            var columns = new[] { "DisplayName", "EmailAddress", "UserName" }.Select(x => userData.IndexOf(x)).ToArray();
            if (columns.Contains(-1))
                throw new ImportException("The first line of the file must name the columns DisplayName, EmailAddress and UserName.");
            foreach (var row in userData.Rows)
            {
                var missing = columns.Where(x => string.IsNullOrWhiteSpace(row.Values[x])).Select(x => userData.Columns[x].Trim()).FirstOrDefault();
                if (missing != null)
                    throw new ImportException(string.Format("Line {0} has no {1}.", row.Line, missing));
                var emailAddress = row.Values[columns[1]].Trim();
                try
                {
                    if (new System.Net.Mail.MailAddress(emailAddress).Address != emailAddress)
                        throw new FormatException();
                }
                catch (FormatException)
                {
                    throw new ImportException(string.Format("Line {0} has no valid {1}.", row.Line, userData.Columns[columns[1]].Trim()));
                }
            }

            var database = Pulse.Web.Backend.Current.Database;
            foreach (var values in userData.Rows.Select(row => columns.Select(x => row.Values[x].Trim()).ToArray()))
            {
                if (database.Execute("UPDATE Account SET DisplayName = @p0, EmailAddress = @p1 WHERE UserName = @p2", values) > 0)
                    continue;
                var code = Guid.NewGuid().ToString("N");
                database.Execute("INSERT INTO Account (Id, FeedId, DisplayName, EmailAddress, UserName, InviteCode, InvitePending) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 1)",
                    Guid.NewGuid(), Guid.NewGuid(), values[0], values[1], values[2], code);
                if (sendInvite)
                    sendInvitation(values[1], code, message);
            }
        }

        private static void sendInvitation(string emailAddress, string code, string message)
        {
            var folder = Path.Combine(Database.DataDirectory, "Mail");
            Directory.CreateDirectory(folder);
            using (var client = new System.Net.Mail.SmtpClient { DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = folder })
            using (var mail = new System.Net.Mail.MailMessage())
            {
                mail.To.Add(emailAddress);
                mail.Subject = "You are invited to Pulse";
                mail.BodyEncoding = System.Text.Encoding.UTF8;
                mail.Body = message + "\n\nTo join, open " + Pulse.Web.Backend.Current.Settings.GetSettings().SiteUrl + "/Register?code=" + code;
                client.Send(mail);
            }
        }

        public bool SyncEnabled
        {
            get { return Pulse.Web.Backend.Current.Settings.GetSettings().AccountSyncEnabled; }
        }

        public TimeSpan SyncTaskPeriod
        {
            get { return Pulse.Web.Backend.Current.Settings.GetSettings().AccountSyncTaskPeriod; }
        }

        public List<UserAccount> FindUsers(string searchText, out int total, bool a, bool? b = null, bool c = false, int take = 10, int skip = 0) { throw new NotImplementedException(); }
        public List<UserAccount> ListUsers(out int total, EntityListViewType viewType, bool a, bool b, bool c, int take, int skip) { throw new NotImplementedException(); }
        public List<SystemAccount> FindSystems(string searchText, out int total, int take = 10, int skip = 0) { throw new NotImplementedException(); }
        public List<SystemAccount> ListSystems(out int total, EntityListViewType viewType, int take, int skip) { throw new NotImplementedException(); }
        public FollowerStats GetAccountFollowerStats(Guid accountId, bool x) { throw new NotImplementedException(); }
    }
}
