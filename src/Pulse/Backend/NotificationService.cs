/*
 * Stores a notification row for an account and, when the account has an e-mail address and its
 * notification setting allows it, mails the same text with a link back to the activity. Reading
 * goes through List, which only returns rows of the account in the current security context. The
 * caller's condition is appended after that account filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// Notifications of users: stored per account (keyed by their Sequence) and sent to the account's e-mail address unless its setting says no.
    /// </summary>
    public partial class NotificationService
    {
        private readonly Database database;

        public NotificationService(Database database)
        {
            this.database = database;
        }

        public void SendActivityNotification(NotificationType type, Account account, Activity activity)
        {
            // file is null for any activity that is not a ShareFileActivity, and then the
            // activity's Text names the item in the message.
            var file = activity as ShareFileActivity;
            var text = PulseContext.Current.SecurityContext.Account.DisplayName + " uploaded a new version of " + (file == null ? activity.Text : file.FileName) + " in your stream";
            // The url is site-relative; the mail body later puts SiteUrl and "/" in front of it.
            var url = "streams/" + activity.To.FeedId + "/activities/" + activity.Id;
            var id = Guid.NewGuid();
            // The row is stored before the e-mail checks, so the notification exists even when no
            // mail is sent.
            database.Execute("INSERT INTO Notification (Id, AccountId, Type, Text, Url, CreatedUtc) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", id, account.Id, (int)type, text, url, DateTime.UtcNow);
            if (string.IsNullOrEmpty(account.EmailAddress) || !new AccountService(database).GetNotificationSetting(account.Id))
                return;
            var message = new System.Net.Mail.MailMessage();
            message.To.Add(account.EmailAddress);
            message.Subject = text;
            // The link carries the new row's id as nid, so "streams/F/activities/A" becomes
            // SiteUrl + "/streams/F/activities/A?nid=" + id.
            message.Body = text + ": " + new SettingsService(database).GetSettings().SiteUrl + "/" + url + "?nid=" + id;
            MailSender.Send(message);
        }

        public object ListUnreadNotificationsByClient()
        {
            // This condition follows "AccountId = @p0 AND", which yields the unread rows of the
            // current account, highest Sequence first.
            return List("IsRead = 0 ORDER BY Sequence DESC");
        }

        internal List<Notification> List(string condition, params object[] args)
        {
            // The current account id is put before args as @p0, so a caller's own placeholders
            // start at @p1. SpecifyKind marks the CreatedUtc value read back as UTC.
            return database.Query("SELECT * FROM Notification WHERE AccountId = @p0 AND " + condition, reader => new Notification
            {
                Id = new Guid((string)reader["Id"]),
                Sequence = (long)reader["Sequence"],
                Type = (NotificationType)Convert.ToInt32(reader["Type"]),
                Text = (string)reader["Text"],
                Url = (string)reader["Url"],
                CreatedUtc = DateTime.SpecifyKind((DateTime)reader["CreatedUtc"], DateTimeKind.Utc),
                IsRead = Convert.ToBoolean(reader["IsRead"])
            }, new object[] { PulseContext.Current.SecurityContext.Account.Id }.Concat(args).ToArray());
        }

        internal Database Database
        {
            get { return database; }
        }
    }
}
