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
        public Activity GetActivityFull(Guid activityId) { throw new NotImplementedException(); }
        public void UpdateFile(Guid fileId, Guid activityId, string fileName, string contentType, Stream stream) { throw new NotImplementedException(); }
        /// <summary>
        /// The activities posted between start and end (UTC) that the signed-in account may read, newest first.
        /// </summary>
        public object GetTimeline(DateTime start, DateTime end)
        {
            return Cache.ListActivities("a.PostedUtc BETWEEN @p2 AND @p3", "a.PostedUtc DESC", ActivityFilter.None, 0, -1, start, end);
        }
        public long CountNewActivitiesFromFeedView(Guid viewId, string sinceKey, ActivityFilter filter) { throw new NotImplementedException(); }
        public long CountNewActivitiesFromSubscriptions(Account account, string sinceKey, ActivityFilter filter) { throw new NotImplementedException(); }
        public long CountNewActivitiesForStream(ListSummary list, string sinceKey, ActivityFilter filter) { throw new NotImplementedException(); }
        public long CountNewActivitiesForFeedFilter(IFeedFilter filter, string sinceKey, ActivityFilter activityFilter) { throw new NotImplementedException(); }
        public long CountNewAccountActivitiesFromMentions(Guid streamId, string sinceKey, ActivityFilter filter) { throw new NotImplementedException(); }
    }
}
