/*
 * Counts activities newer than a stream's since key, using the same conditions as the
 * ActivityCache list methods for the same streams. It also rereads single activities through the
 * cache. Each caller's arguments start at @p2, and CountSince appends its PostedUtc bound at the
 * next index. A key that does not parse leaves the ticks at zero, so every readable match counts.
 */
using System;

namespace Pulse.Backend
{
    /// <summary>
    /// An activity read afresh, and the counts of activities newer than a stream's since key, per kind of stream.
    /// </summary>
    public partial class ActivityService
    {
        public Activity GetActivityFull(Guid activityId)
        {
            return Cache.GetActivity(activityId);
        }

        public long CountNewActivitiesFromFeedView(Guid viewId, string sinceKey, ActivityFilter filter)
        {
            return Cache.CountSince("a.FeedId IN (SELECT FeedId FROM FeedViewFeed WHERE FeedViewId = @p2)", sinceKey, filter, viewId);
        }

        public long CountNewActivitiesFromSubscriptions(Account account, string sinceKey, ActivityFilter filter)
        {
            // The feed id is @p2 and the account id @p3, so the since time lands on @p4. The
            // stream is the passed account's, but results stay limited to what the signed-in
            // account may read.
            return Cache.CountSince("a.FeedId = @p2 OR a.FeedId IN (SELECT FeedId FROM Subscription WHERE AccountId = @p3)", sinceKey, filter, account.FeedId, account.Id);
        }

        public long CountNewActivitiesForStream(ListSummary list, string sinceKey, ActivityFilter filter)
        {
            return Cache.CountSince("a.FeedId = @p2 OR a.Id IN (SELECT ActivityId FROM Mention WHERE FeedId = @p2)", sinceKey, filter, list.FeedId);
        }

        public long CountNewActivitiesForFeedFilter(IFeedFilter filter, string sinceKey, ActivityFilter activityFilter)
        {
            return Cache.CountSince("a.FeedId IN (SELECT FeedId FROM FeedFilter WHERE FeedFilterId = @p2 AND FeedType = 0) OR a.Id IN (SELECT ActivityId FROM FeedFilterActivity WHERE FeedFilterId = @p2)",
                sinceKey, activityFilter, filter.FeedFilterId);
        }

        public long CountNewAccountActivitiesFromMentions(Guid streamId, string sinceKey, ActivityFilter filter)
        {
            return Cache.CountSince("a.Id IN (SELECT ActivityId FROM Mention WHERE FeedId = @p2)", sinceKey, filter, streamId);
        }
    }
}
