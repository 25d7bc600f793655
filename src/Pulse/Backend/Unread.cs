using System;
using System.Collections.Generic;

namespace Pulse.Backend
{
    /// <summary>
    /// Stand-ins until issue 8 (conversations, notifications) is merged: the unread counts that MyNav shows, with no messages or notifications stored yet.
    /// </summary>
    public partial class NotificationService
    {
        public object ListUnreadNotificationsByClient()
        {
            return new Dictionary<Guid, long>();
        }
    }

    public partial class ActivityService
    {
        public long GetUnreadNotificationCount()
        {
            return 0;
        }
    }

    public partial class FeedService
    {
        public IEnumerable<Conversation> ListConversations(bool unread)
        {
            return new Conversation[0];
        }
    }
}
