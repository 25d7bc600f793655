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
    public partial class ActivityService
    {
        public ActivityCache Cache { get; set; }
        public void ClearNotification(Guid notificationId, bool x) { throw new NotImplementedException(); }
        /// <summary>
        /// The activities posted between start and end (UTC) that the signed-in account may read, newest first.
        /// </summary>
        public object GetTimeline(DateTime start, DateTime end)
        {
            return Cache.ListActivities("a.PostedUtc BETWEEN @p2 AND @p3", "a.PostedUtc DESC", ActivityFilter.None, 0, -1, start, end);
        }
        public NotificationSet ListPreviousNotifications(NotificationFilter filter, string previousKey, int pageSize) { throw new NotImplementedException(); }
        public NotificationSet ListRecentNotifications(NotificationFilter filter, string sinceKey = null, int pageSize = 20) { throw new NotImplementedException(); }
        public bool HasNewNotifications(string sinceKey) { throw new NotImplementedException(); }
        public object FindQuestions(string searchText) { throw new NotImplementedException(); }
        public object FindFiles(string searchText, Account context, out int total, int take, int skip) { throw new NotImplementedException(); }
    }
}
