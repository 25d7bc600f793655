/*
 * Reads and writes accounts, logins, security groups, badges and suggestions through the shared
 * Database, and builds account objects from rows. Every account lookup goes through queryAccount,
 * which joins Account to Feed so that readAccount can pick SystemAccount or UserAccount by the
 * feed's entity type. Lookups by id, feed, login, invite code or external link differ only in
 * their WHERE fragment. Suggestion lists first select ids, then load each account or list with one
 * more query per row. ImportUsers checks a whole CSV before writing. It then updates accounts
 * matched by built-in user name, or creates a feed, an account, a group membership and a link, and
 * can mail an invitation.
 */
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
    public partial class AccountService
    {
        /// <summary>
        /// These are the columns readAccount reads by name. f.EntityTypeId comes from the joined
        /// Feed, so every query using this list must alias Account as a and Feed as f.
        /// </summary>
        private const string accountColumns = "a.AccountId, a.FeedId, a.DisplayName, a.EmailAddress, a.DefaultLanguage, a.Disabled, a.RequireSigning, f.EntityTypeId";
        private readonly Database database;

        public AccountService(Database database)
        {
            this.database = database;
        }

        /// <summary>
        /// Reads the current settings on every call rather than keeping a copy.
        /// </summary>
        public string GetHostSiteUrl()
        {
            return Pulse.Web.Backend.Current.Settings.GetSettings().HostSiteUrl;
        }

        public IEnumerable<ExternalSystemLink> ListExternalSystemLinksForAccount(Guid accountId)
        {
            return database.Query("SELECT ExternalSystem, ExternalKey FROM ExternalSystemLink WHERE AccountId = @p0",
                reader => new ExternalSystemLink { ExternalSystem = (string)reader["ExternalSystem"], Key = (string)reader["ExternalKey"] }, accountId);
        }

        public IEnumerable<ExternalSystemLink> ListExternalSystemLinksForAccount(Account account)
        {
            return ListExternalSystemLinksForAccount(account.Id);
        }

        public Account GetAccount(Guid id, bool? x = null)
        {
            return queryAccount("a.AccountId = @p0", id);
        }

        public Account GetAccountByFeed(Guid feedId)
        {
            return queryAccount("a.FeedId = @p0", feedId);
        }

        public Account GetAccountByLogin(string userName)
        {
            // Finds the account whose AccountProvider/Id link key equals the user name, and only
            // when a Login row for that name exists. An account that ImportUsers created, and that
            // has no password yet, is therefore not found here.
            return queryAccount("a.AccountId IN (SELECT e.AccountId FROM Login l JOIN ExternalSystemLink e ON l.UserName = e.ExternalKey AND e.ExternalSystem = 'AccountProvider/Id' WHERE l.UserName = @p0)", userName);
        }

        public Account GetAccountByInviteCode(string code)
        {
            return queryAccount("a.InviteCode = @p0", code);
        }

        public Account GetLinkedAccount(string externalSystem, string key, Guid authenticationProviderId)
        {
            // When authenticationProviderId equals DatabaseConstants.AuthenticationProviders.Any,
            // @p2 = @p3 holds and links from every provider match. Otherwise only a link made
            // through that provider matches.
            return queryAccount("a.AccountId IN (SELECT AccountId FROM ExternalSystemLink WHERE ExternalSystem = @p0 AND ExternalKey = @p1 AND (@p2 = @p3 OR AuthenticationProviderId = @p2))",
                externalSystem, key, authenticationProviderId, DatabaseConstants.AuthenticationProviders.Any);
        }

        public void SendResetPasswordEmail(Account account)
        {
            // The user name is taken from the Login row that the account's AccountProvider/Id link
            // points to. The ticket built from it is URL-encoded because it travels as a
            // query-string value.
            var userName = (string)database.Scalar("SELECT l.UserName FROM Login l JOIN ExternalSystemLink e ON l.UserName = e.ExternalKey AND e.ExternalSystem = 'AccountProvider/Id' WHERE e.AccountId = @p0", account.Id);
            var url = Pulse.Web.Backend.Current.Settings.GetSettings().SiteUrl + "/common/resetpassword?Ticket=" + System.Web.HttpUtility.UrlEncode(PasswordResetToken.CreateTicket(userName));
            var message = new System.Net.Mail.MailMessage();
            message.To.Add(account.EmailAddress);
            message.Subject = "Reset your Pulse password";
            message.Body = "To choose a new password for " + userName + ", open " + url;
            MailSender.Send(message);
        }

        public void UpdateInternalLogin(string userName, string password)
        {
            // A new salt is drawn on each call and stored beside the hash made with it, so a
            // stored hash only checks out together with the salt in the same row.
            var salt = InternalLoginValidator.CreateSalt();
            // INSERT OR REPLACE serves both the first password and later changes: a row that
            // conflicts on a unique key is replaced, not rejected.
            database.Execute("INSERT OR REPLACE INTO Login (UserName, Salt, PasswordHash) VALUES (@p0, @p1, @p2)", userName, salt, InternalLoginValidator.HashPassword(password, salt));
        }

        public bool IsInvitePending(UserAccount account)
        {
            return Convert.ToBoolean(database.Scalar("SELECT InvitePending FROM Account WHERE AccountId = @p0", account.Id));
        }

        public bool IsAdministrator(Account account)
        {
            return Convert.ToBoolean(database.Scalar("SELECT IsAdministrator FROM Account WHERE AccountId = @p0", account.Id));
        }

        public bool CanViewPublicContent(Account account)
        {
            return CanViewPublicContent(account.Id);
        }

        public bool CanViewPublicContent(Guid accountId)
        {
            // True when the account belongs to at least one security group whose
            // CanViewPublicContent flag is 1. With no such membership the query yields no row, so
            // the result is false.
            return database.Scalar("SELECT 1 FROM GroupMember m JOIN SecurityGroup g ON g.GroupId = m.GroupId WHERE m.AccountId = @p0 AND g.CanViewPublicContent = 1", accountId) != null;
        }

        /// <summary>
        /// The most followed people whom the signed-in user does not follow yet.
        /// </summary>
        public object ListAccountSuggestions()
        {
            var account = PulseContext.Current.SecurityContext.Account;
            // Candidates are User feeds other than the account's own and not already among its
            // subscriptions. They are ranked by subscriber count and capped at 5, and each feed id
            // is then turned into an account by GetAccountByFeed.
            return database.Query("SELECT FeedId FROM Feed f WHERE EntityTypeId = @p0 AND FeedId <> @p1 AND FeedId NOT IN (SELECT FeedId FROM Subscription WHERE AccountId = @p2) " +
                "ORDER BY (SELECT COUNT(*) FROM Subscription s WHERE s.FeedId = f.FeedId) DESC LIMIT 5",
                reader => (string)reader["FeedId"], DatabaseConstants.EntityTypes.User, account.FeedId, account.Id).Select(feedId => GetAccountByFeed(new Guid(feedId))).ToList();
        }
        /// <summary>
        /// The people who post most to the tag or mention it most.
        /// </summary>
        public object ListAccountSuggestionsForList(Guid listId)
        {
            // For each author, counts the activities posted to the list's feed or mentioning it,
            // and keeps the three authors with the highest counts. accounts then loads each of
            // them.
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
            // Ranks lists by how many Question activities mention their feed and keeps three. Each
            // id is then loaded through the feed service, one call per list.
            return database.Query("SELECT l.Id FROM List l JOIN Mention m ON m.FeedId = l.FeedId JOIN Activity a ON a.Id = m.ActivityId WHERE a.Type = 'Question' GROUP BY l.Id ORDER BY COUNT(*) DESC LIMIT 3",
                reader => (string)reader["Id"]).Select(listId => Pulse.Web.Backend.Current.Feeds.GetList(new Guid(listId))).ToList();
        }
        public object GetBadgesAwarded(Account account)
        {
            return database.Query("SELECT Name FROM Badge WHERE AccountId = @p0 ORDER BY AwardedUtc", reader => (string)reader["Name"], account.Id);
        }

        public Group GetGroup(Guid groupId)
        {
            return queryGroups("WHERE GroupId = @p0", groupId).FirstOrDefault();
        }

        public IEnumerable<Group> ListGroups()
        {
            return queryGroups("ORDER BY Name");
        }


        /// <summary>
        /// The site's root certificate (row Root of table Certificate), or null when the site has none.
        /// </summary>
        public System.Security.Cryptography.X509Certificates.X509Certificate2 GetRootCertificate()
        {
            // The as cast yields null both when there is no Root row and when Data is not a byte
            // array, so either case returns null below.
            var data = database.Scalar("SELECT Data FROM Certificate WHERE Name = 'Root'") as byte[];
            return data == null ? null : new System.Security.Cryptography.X509Certificates.X509Certificate2(data);
        }

        /// <summary>
        /// Creates or updates (by UserName, the built-in login) an account for each row of columns DisplayName,
        /// EmailAddress and UserName. A new account waits for its invitation code, which is mailed to it with
        /// the message when sendInvite is set. A file with a missing column or value changes nothing.
        /// </summary>
        public void ImportUsers(CsvData userData, bool sendInvite, string message)
        {
            // These are the positions of the three required headers, kept in the order
            // DisplayName, EmailAddress, UserName. IndexOf gives -1 for an absent header, which
            // the next check turns into an ImportException.
            var columns = new[] { "DisplayName", "EmailAddress", "UserName" }.Select(x => userData.IndexOf(x)).ToArray();
            if (columns.Contains(-1))
                throw new ImportException("The first line of the file must name the columns DisplayName, EmailAddress and UserName.");
            // Validation has a loop of its own, so a bad row on any line throws before the writing
            // loop below has touched the database.
            foreach (var row in userData.Rows)
            {
                // Finds the first required column that is blank in this row and names it by the
                // header text from the file, or gives null when all three hold text.
                var missing = columns.Where(x => string.IsNullOrWhiteSpace(row.Values[x])).Select(x => userData.Columns[x].Trim()).FirstOrDefault();
                if (missing != null)
                    throw new ImportException(string.Format("Line {0} has no {1}.", row.Line, missing));
                var emailAddress = row.Values[columns[1]].Trim();
                try
                {
                    // Requiring the parsed Address to equal the input rejects forms that
                    // MailAddress accepts but that are not a bare address, such as a display name
                    // followed by an address in angle brackets.
                    if (new System.Net.Mail.MailAddress(emailAddress).Address != emailAddress)
                        throw new FormatException();
                }
                catch (FormatException)
                {
                    // MailAddress reports a malformed address with FormatException. It is rethrown
                    // as an ImportException naming the line and the file's own header.
                    throw new ImportException(string.Format("Line {0} has no valid {1}.", row.Line, userData.Columns[columns[1]].Trim()));
                }
            }

            // First throws InvalidOperationException when no built-in provider is configured. This
            // happens after validation but before any row is written.
            var builtin = Pulse.Web.Backend.Current.Settings.GetSettings().AuthenticationProviders.OfType<BuiltinAuthenticationProviderDescription>().First();
            // Each row becomes its trimmed DisplayName, EmailAddress and UserName in that order,
            // which is the order of @p0, @p1 and @p2 in the statements below.
            foreach (var values in userData.Rows.Select(row => columns.Select(x => row.Values[x].Trim()).ToArray()))
            {
                // An account whose AccountProvider/Id key matches the user name, ignoring ASCII
                // case, only has its name and email changed. No new rows are made and no
                // invitation is sent for it.
                if (database.Execute("UPDATE Account SET DisplayName = @p0, EmailAddress = @p1 WHERE AccountId IN (SELECT AccountId FROM ExternalSystemLink WHERE ExternalSystem = 'AccountProvider/Id' AND ExternalKey = @p2 COLLATE NOCASE)", values) > 0)
                    continue;
                Guid id = Guid.NewGuid(), feedId = Guid.NewGuid();
                // The invite code is a new Guid in N format: 32 hex digits with no hyphens.
                // GetAccountByInviteCode later matches on it.
                var code = Guid.NewGuid().ToString("N");
                // The feed row comes first because the account row refers to it by FeedId, and
                // every account query joins on it.
                database.Execute("INSERT INTO Feed (FeedId, Name, EntityTypeId) VALUES (@p0, @p1, @p2)", feedId, values[0], DatabaseConstants.EntityTypes.User);
                database.Execute("INSERT INTO Account (AccountId, FeedId, DisplayName, EmailAddress, InviteCode, InvitePending) VALUES (@p0, @p1, @p2, @p3, @p4, 1)", id, feedId, values[0], values[1], code);
                // New accounts join the Employees group. They also get an AccountProvider/Id link
                // under the built-in provider holding the user name, which is what later imports
                // and GetAccountByLogin match on.
                database.Execute("INSERT INTO GroupMember (GroupId, AccountId) VALUES (@p0, @p1)", DatabaseConstants.GroupIds.Employees, id);
                database.Execute("INSERT INTO ExternalSystemLink (AccountId, AuthenticationProviderId, ExternalSystem, ExternalKey) VALUES (@p0, @p1, 'AccountProvider/Id', @p2)", id, builtin.Id, values[2]);
                if (sendInvite)
                {
                    var mail = new System.Net.Mail.MailMessage();
                    mail.To.Add(values[1]);
                    mail.Subject = "You are invited to Pulse";
                    // The body is the caller's message followed by the registration link carrying
                    // this account's invite code.
                    mail.Body = message + "\n\nTo join, open " + Pulse.Web.Backend.Current.Settings.GetSettings().SiteUrl + "/Register?code=" + code;
                    MailSender.Send(mail);
                }
            }
        }

        /// <summary>
        /// Both sync properties read the settings anew on each access, so a settings change shows
        /// up on the next read.
        /// </summary>
        public bool SyncEnabled
        {
            get { return Pulse.Web.Backend.Current.Settings.GetSettings().AccountSyncEnabled; }
        }

        public TimeSpan SyncTaskPeriod
        {
            get { return Pulse.Web.Backend.Current.Settings.GetSettings().AccountSyncTaskPeriod; }
        }


        /// <summary>
        /// Runs SQL whose first column holds account ids as text, then loads each with GetAccount,
        /// one query per row, keeping the SQL's order.
        /// </summary>
        private List<Account> accounts(string accountIdsSql, params object[] args)
        {
            return database.Query(accountIdsSql, reader => reader.GetString(0), args).Select(accountId => GetAccount(new Guid(accountId))).ToList();
        }

        private Account queryAccount(string where, params object[] args)
        {
            // Returns the first matching account or null. Because of the inner join, an account
            // whose feed row is missing is not returned.
            return database.Query("SELECT " + accountColumns + " FROM Account a JOIN Feed f ON f.FeedId = a.FeedId WHERE " + where, readAccount, args).FirstOrDefault();
        }

        private static Account readAccount(Mono.Data.Sqlite.SqliteDataReader reader)
        {
            Account account;
            // The feed's entity type decides the subclass: System gives a SystemAccount carrying
            // RequireSigning, and any other type gives a UserAccount carrying DefaultLanguage.
            if (new Guid((string)reader["EntityTypeId"]) == DatabaseConstants.EntityTypes.System)
                account = new SystemAccount { RequireSigning = Convert.ToBoolean(reader["RequireSigning"]) };
            else
                account = new UserAccount { DefaultLanguage = reader["DefaultLanguage"] as string };
            account.Id = new Guid((string)reader["AccountId"]);
            account.FeedId = new Guid((string)reader["FeedId"]);
            // The as casts turn a database null into a null string instead of throwing.
            account.DisplayName = reader["DisplayName"] as string;
            account.EmailAddress = reader["EmailAddress"] as string;
            account.Disabled = Convert.ToBoolean(reader["Disabled"]);
            return account;
        }

        private List<Group> queryGroups(string clause, params object[] args)
        {
            return database.Query("SELECT GroupId, Name, CanViewPublicContent FROM SecurityGroup " + clause,
                reader => new Group { Id = new Guid((string)reader["GroupId"]), Name = (string)reader["Name"], CanViewPublicContent = Convert.ToBoolean(reader["CanViewPublicContent"]) }, args);
        }
    }
}
