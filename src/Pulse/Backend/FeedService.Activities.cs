using System;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// What the activity fragments read of feeds: whether a feed is public and the tags of an activity.
    /// </summary>
    public partial class FeedService
    {
        /// <summary>
        /// Whether all users, or a group that can view public content, may read the feed.
        /// </summary>
        public bool IsPublic(IFeedFilter filter)
        {
            return database.Scalar("SELECT 1 FROM FeedAccess WHERE FeedId = @p0 AND AccessLevel <= @p1 AND (PrincipalId = @p2 OR PrincipalId IN (SELECT GroupId FROM SecurityGroup WHERE CanViewPublicContent = 1))",
                filter.FeedId, (int)AccessLevel.View, DatabaseConstants.GroupIds.AllUsers) != null;
        }

        /// <summary>
        /// The tags that the activity is posted to or mentions.
        /// </summary>
        public object GetListListsByActivityId(Guid activityId)
        {
            return database.Query(listColumns + "WHERE FeedId IN (SELECT FeedId FROM Mention WHERE ActivityId = @p0 UNION SELECT FeedId FROM Activity WHERE Id = @p0) ORDER BY Name", readList, activityId);
        }
    }
}
