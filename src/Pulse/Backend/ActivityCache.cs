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
    public class ActivityCache
    {
        public Activity GetActivity(Guid activityId) { throw new NotImplementedException(); }
        public object FindActivities(Account account, string keyword) { throw new NotImplementedException(); }
        public ActivitySet ListActivitiesFromFeedView(FeedView view, ActivityFilter filter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
        public ActivitySet ListMyActivitiesFromSubscriptions(ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
        public ActivitySet ListFeedActivities(IFeedFilter feedFilter, ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
        public ActivitySet ListActivitiesFromTopNews() { throw new NotImplementedException(); }
        public ActivitySet ListActivitiesFromMentions(Account account, ActivityFilter filter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
        public ActivitySet ListActivitiesByAuthor(Account account, ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
        public ActivitySet ListListActivities(ListSummary list, ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
    }
}
