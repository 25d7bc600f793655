using System.Collections.Generic;

namespace Pulse.Backend
{
    /// <summary>
    /// The activities of every feed that a usage report ranks.
    /// </summary>
    public partial class ActivityCache
    {
        internal List<Activity> ListReportActivities(string condition, string order, params object[] args)
        {
            return database.Query(activityColumns + "WHERE " + condition + " ORDER BY " + order, readActivity, args);
        }
    }
}
