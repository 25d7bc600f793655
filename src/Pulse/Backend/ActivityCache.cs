/*
 * Loads activities from the Activity table joined to their feed and builds typed Activity objects
 * from the rows. Each stream method hands ListActivities a condition, an order and its extra
 * arguments. ListActivities keeps only top-level activities the signed-in account may read, adds
 * an optional type filter and pages with LIMIT and OFFSET. It also puts the account id and feed id
 * first, as @p0 and @p1. readActivity maps each row to a subclass by its Type and loads authors
 * and referenced accounts, pages or lists through the backend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nordetra;
using Nordetra.Security;
using Nordetra.Identity.Synchronization;
using Pulse.Data;
using Pulse.Import;
using Mono.Data.Sqlite;

namespace Pulse.Backend
{
    public partial class ActivityCache
    {
        /// <summary>
        /// Rows per page for the stream methods; search and count callers pass their own take
        /// instead.
        /// </summary>
        private const int pageSize = 20;
        /// <summary>
        /// Likes counts child activities of type Like, and Comments counts both Comment and Answer
        /// children. The trailing space lets callers append a WHERE clause directly.
        /// </summary>
        private const string activityColumns = "SELECT a.*, f.Name AS FeedName, f.EntityTypeId, f.Url, " +
            "(SELECT COUNT(*) FROM Activity c WHERE c.ParentId = a.Id AND c.Type = 'Like') AS Likes, " +
            "(SELECT COUNT(*) FROM Activity c WHERE c.ParentId = a.Id AND c.Type IN ('Comment', 'Answer')) AS Comments " +
            "FROM Activity a JOIN Feed f ON f.FeedId = a.FeedId ";
        private readonly Database database;

        public ActivityCache(Database database)
        {
            this.database = database;
        }

        public Activity GetActivity(Guid activityId)
        {
            // Unlike the list methods, this lookup is not limited to top-level activities or to
            // feeds the account may read.
            return database.Query(activityColumns + "WHERE a.Id = @p0", readActivity, activityId).FirstOrDefault();
        }
        public ActivitySet ListActivitiesFromFeedView(FeedView view, ActivityFilter filter, TaskFilter taskFilter, int skip)
        {
            return ListActivities("a.FeedId IN (SELECT FeedId FROM FeedViewFeed WHERE FeedViewId = @p2)", "a.PostedUtc DESC", filter, skip, pageSize, view.Id);
        }
        /// <summary>
        /// The personal stream: the signed-in account's feed and the feeds it follows.
        /// </summary>
        public ActivitySet ListMyActivitiesFromSubscriptions(ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip)
        {
            // No extra arguments are passed, so the condition uses only @p0 and @p1, the signed-in
            // account and its feed, which ListActivities supplies.
            return ListActivities("a.FeedId = @p1 OR a.FeedId IN (SELECT FeedId FROM Subscription WHERE AccountId = @p0)", "a.PostedUtc DESC", filter, skip, pageSize);
        }
        /// <summary>
        /// Primary: every activity of the feed; other filters: the activities put into them.
        /// </summary>
        public ActivitySet ListFeedActivities(IFeedFilter feedFilter, ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip)
        {
            return ListActivities("a.FeedId IN (SELECT FeedId FROM FeedFilter WHERE FeedFilterId = @p2 AND FeedType = 0) OR a.Id IN (SELECT ActivityId FROM FeedFilterActivity WHERE FeedFilterId = @p2)",
                "a.PostedUtc DESC", filter, skip, pageSize, feedFilter.FeedFilterId);
        }
        /// <summary>
        /// The week's activities with the most likes and comments.
        /// </summary>
        public ActivitySet ListActivitiesFromTopNews()
        {
            // Ranks the last seven days by the Likes and Comments aliases from activityColumns,
            // with the newest first on ties, and returns the first page.
            return ListActivities("a.PostedUtc >= @p2", "Likes + Comments DESC, a.PostedUtc DESC", ActivityFilter.None, 0, pageSize, DateTime.UtcNow.AddDays(-7));
        }
        public ActivitySet ListActivitiesFromMentions(Account account, ActivityFilter filter, TaskFilter taskFilter, int skip)
        {
            return ListActivities("a.Id IN (SELECT ActivityId FROM Mention WHERE FeedId = @p2)", "a.PostedUtc DESC", filter, skip, pageSize, account.FeedId);
        }
        /// <summary>
        /// The activities posted to the tag or mentioning it.
        /// </summary>
        public ActivitySet ListListActivities(ListSummary list, ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip)
        {
            return ListActivities("a.FeedId = @p2 OR a.Id IN (SELECT ActivityId FROM Mention WHERE FeedId = @p2)", "a.PostedUtc DESC", filter, skip, pageSize, list.FeedId);
        }

        /// <summary>
        /// The top-level activities that match the condition and that the signed-in account may read (those of its own feed and
        /// of the feeds it views or better). In the condition, @p0 is the account, @p1 its feed and @p2... the arguments.
        /// </summary>
        internal ActivitySet ListActivities(string condition, string order, ActivityFilter filter, int skip, int take, params object[] args)
        {
            var account = PulseContext.Current.SecurityContext.Account;
            var sql = activityColumns + "WHERE a.ParentId IS NULL AND (" + condition + ") AND (a.FeedId = @p1 OR a.FeedId IN (" + FeedService.ReachableFeeds(0, AccessLevel.View) + "))";
            // Only Images, Files and Tasks narrow the Type; any other filter value keeps every
            // type.
            if (filter == ActivityFilter.Images || filter == ActivityFilter.Files || filter == ActivityFilter.Tasks)
                sql += " AND a.Type = '" + (filter == ActivityFilter.Images ? "ShareImage" : filter == ActivityFilter.Files ? "ShareFile" : "Task") + "'";
            // A take of -1 makes SQLite return all rows. skip is a row offset, so skip 40 with
            // take 20 gives rows 41 to 60.
            sql += " ORDER BY " + order + " LIMIT " + take + " OFFSET " + skip;
            // The account id and feed id go first so that the caller's arguments land on @p2
            // onward.
            return new ActivitySet { Activities = database.Query(sql, readActivity, new object[] { account.Id, account.FeedId }.Concat(args).ToArray()) };
        }

        private static Activity readActivity(SqliteDataReader reader)
        {
            var backend = Pulse.Web.Backend.Current;
            Activity activity;
            switch ((string)reader["Type"])
            {
                case "Question": activity = new QuestionActivity(); break;
                case "Answer": activity = new AnswerActivity(); break;
                case "Comment": activity = new CommentActivity(); break;
                case "Task": activity = new TaskActivity(); break;
                case "ShareFile": activity = new ShareFileActivity { FileId = new Guid((string)reader["FileId"]), FileName = reader["FileName"] as string }; break;
                case "ShareLink": activity = new ShareLinkActivity { LinkUrl = reader["LinkUrl"] as string }; break;
                case "ShareImage": activity = new ShareImageActivity { ImageId = new Guid((string)reader["ImageId"]) }; break;
                case "AccountRelated":
                    // Account-related rows are always read as following an account.
                    // ReferencedFeedId stays null when the column holds no string.
                    activity = new AccountRelatedActivity
                    {
                        AccountRelatedActivityType = AccountRelatedActivities.FollowAccount,
                        ReferencedAccount = backend.Accounts.GetAccount(new Guid((string)reader["ReferencedId"])),
                        ReferencedFeedId = reader["ReferencedFeedId"] is string ? new Guid((string)reader["ReferencedFeedId"]) : (Guid?)null
                    };
                    break;
                case "PageRelated": activity = new PageRelatedActivity { ReferencedPage = backend.Feeds.GetPage(new Guid((string)reader["ReferencedId"])) }; break;
                case "ListRelated": activity = new ListRelatedActivity { ReferencedList = backend.Feeds.GetList(new Guid((string)reader["ReferencedId"])) }; break;
                // Any other Type, such as Like, becomes a plain TopLevelActivity.
                default: activity = new TopLevelActivity(); break;
            }
            var topLevel = activity as TopLevelActivity;
            // Only objects that derive from TopLevelActivity receive the Likes and Comments
            // counts.
            if (topLevel != null)
            {
                topLevel.TotalLikes = Convert.ToInt32(reader["Likes"]);
                topLevel.TotalComments = Convert.ToInt32(reader["Comments"]);
            }
            activity.Id = new Guid((string)reader["Id"]);
            activity.To = new Feed { FeedId = new Guid((string)reader["FeedId"]), Name = reader["FeedName"] as string, EntityTypeId = new Guid((string)reader["EntityTypeId"]), Url = reader["Url"] as string };
            // Each row loads its author with one more account query.
            activity.PostedBy = backend.Accounts.GetAccount(new Guid((string)reader["PostedById"]));
            // SpecifyKind marks the stored value as UTC without shifting its clock time.
            activity.PostedUtc = DateTime.SpecifyKind((DateTime)reader["PostedUtc"], DateTimeKind.Utc);
            activity.Text = reader["Text"] as string;
            return activity;
        }
    }
}
