using System;
using System.Collections.Generic;
using System.Linq;

namespace Pulse.Backend
{
    /// <summary>
    /// Activity sets by author, the activities of an activity (comments, likes, shares) and the count of newer activities.
    /// </summary>
    public partial class ActivityCache
    {
        public ActivitySet ListActivitiesByAuthor(Account account, ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip)
        {
            return ListActivities("a.PostedById = @p2", "a.PostedUtc DESC", filter, skip, pageSize, account.Id);
        }

        /// <summary>
        /// The activities of the type (Comment, Answer, Like, Share) under the activity, oldest first.
        /// </summary>
        public List<Activity> ListChildren(Guid parentId, string type)
        {
            return database.Query(activityColumns + "WHERE a.ParentId = @p0 AND a.Type = @p1 ORDER BY a.PostedUtc", readActivity, parentId, type);
        }

        /// <summary>
        /// The number of readable activities that match the condition (as in ListActivities) and were posted after the key (UTC ticks).
        /// </summary>
        internal long CountSince(string condition, string sinceKey, ActivityFilter filter, params object[] args)
        {
            long ticks;
            long.TryParse(sinceKey, out ticks);
            var since = new DateTime(ticks, DateTimeKind.Utc);
            return ListActivities("(" + condition + ") AND a.PostedUtc > @p" + (args.Length + 2), "a.PostedUtc", filter, 0, -1, args.Concat(new object[] { since }).ToArray()).Activities.Count;
        }
    }
}
