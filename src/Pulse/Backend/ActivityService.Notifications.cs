/*
 * Reads, pages and marks the signed-in account's notifications through the backend's
 * NotificationService, whose List takes a condition with @p1 as its one argument. Keys are
 * Sequence numbers parsed by key, which returns null for text that is not a number.
 */
using System;
using System.Linq;

namespace Pulse.Backend
{
    /// <summary>
    /// The signed-in account's notifications, newest first; the keys of a NotificationSet are Sequence numbers (PreviousKey only when the page is full).
    /// </summary>
    public partial class ActivityService
    {
        public void ClearNotification(Guid notificationId, bool isRead)
        {
            var account = PulseContext.Current.SecurityContext.Account;
            // Throws NotFound both when no account is signed in and when no row matched, so
            // another account's notification looks the same as a missing one.
            if (account == null || notifications.Database.Execute("UPDATE Notification SET IsRead = @p2 WHERE Id = @p0 AND AccountId = @p1", notificationId, account.Id, isRead) == 0)
                throw new Pulse.Client.NotFoundPulseException();
        }
        public NotificationSet ListPreviousNotifications(NotificationFilter filter, string previousKey, int pageSize)
        {
            return notificationSet("Sequence < @p1", pageSize, key(previousKey));
        }
        public NotificationSet ListRecentNotifications(NotificationFilter filter, string sinceKey = null, int pageSize = 20)
        {
            // A missing or unreadable since key becomes 0, so this returns the newest page of
            // notifications.
            return notificationSet("Sequence > @p1", pageSize, key(sinceKey) ?? 0);
        }
        public long GetUnreadNotificationCount()
        {
            return notifications.List("IsRead = 0").Count;
        }
        public bool HasNewNotifications(string sinceKey)
        {
            return notifications.List("Sequence > @p1", key(sinceKey)).Any();
        }

        private static NotificationService notifications
        {
            get { return Pulse.Web.Backend.Current.Notifications; }
        }

        private static long? key(string value)
        {
            long sequence;
            return long.TryParse(value, out sequence) ? sequence : (long?)null;
        }

        private static NotificationSet notificationSet(string condition, int pageSize, long? key)
        {
            var list = notifications.List(condition + " ORDER BY Sequence DESC LIMIT " + pageSize, key);
            // For example, pageSize 20 with sequences 120 down to 101 gives SinceKey 120 and
            // PreviousKey 101. Five rows give a null PreviousKey, and no rows keep the incoming
            // key as SinceKey.
            return new NotificationSet
            {
                Notifications = list,
                SinceKey = list.Count == 0 ? Convert.ToString(key) : list[0].Sequence.ToString(),
                PreviousKey = list.Count < pageSize ? null : list[list.Count - 1].Sequence.ToString()
            };
        }
    }
}
