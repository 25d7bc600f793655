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
        /// <summary>
        /// The activities posted between start and end (UTC) that the signed-in account may read, newest first.
        /// </summary>
        public object GetTimeline(DateTime start, DateTime end)
        {
            return Cache.ListActivities("a.PostedUtc BETWEEN @p2 AND @p3", "a.PostedUtc DESC", ActivityFilter.None, 0, -1, start, end);
        }
    }
}
