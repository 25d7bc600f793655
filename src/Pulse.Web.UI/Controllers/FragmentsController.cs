/*
 * Serves the partial HTML fragments that pages load into themselves or render as child actions:
 * activity lists, single activities with their comments, likes and shares, notification sets,
 * follower and following panels, search result lists, tooltips, and file and video links. Many
 * actions first resolve a feed or activity through Utility.ResolveFeed or Utility.ResolveActivity,
 * whose access level sets flags such as CanComment. They then query Backend.Current and hand the
 * results to a named view through ViewData. Failures are thrown as HttpException with status 403,
 * 404 or 304, while several child actions return null so nothing is rendered. Within this
 * controller, the only state kept across requests is the pair of static follower-stats caches used
 * by FollowerStats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using Microsoft.IdentityModel.Claims;
using Nordetra;
using Pulse.Web.UI.Resources;
using System.Text.RegularExpressions;
using System.Net;

namespace Pulse.Web.UI.Controllers
{
    [RequestOutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class FragmentsController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Renders the editor for a task or a shared file posted to stream id. The literal
        /// activityId "task" opens a blank task editor before any parsing; any other value must
        /// parse as a Guid or the request ends in 404. The resolved activity must live in the same
        /// feed as the stream, otherwise 404 is thrown, so an activity from another stream cannot
        /// be edited through this one. Only TaskActivity and ShareFileActivity have editors; every
        /// other activity type gets 404.
        /// </summary>
        public ActionResult Edit(Guid id, string activityId)
        {
            IFeed stream;
            AccessLevel streamAccess;
            Utility.ResolveFeed(id, out stream, out streamAccess);
            ViewData["PostToStreamId"] = stream.FeedId;
            if (activityId == "task")
            {
                return View("EditTask");
            }

            var activityIdGuid = default(Guid);
            if (!Guid.TryParse(activityId, out activityIdGuid))
            {
                throw new HttpException(404, "Resource Not Found");
            }

            Activity activity;
            IFeed activityStream;
            AccessLevel activityStreamAccess;
            Utility.ResolveActivity(activityIdGuid, out activity, out activityStream, out activityStreamAccess);
            if (stream.FeedId != activityStream.FeedId)
            {
                throw new HttpException(404, "Resource Not Found");
            }
            // CanComment holds when the access level is Publish or any level that sorts below it
            // in the AccessLevel enum; the same comparison is used for CanComment throughout this
            // controller.
            ViewData["CanComment"] = activityStreamAccess <= AccessLevel.Publish;
            if (activity is TaskActivity)
            {
                return View("EditTask", activity);
            }
            else if (activity is ShareFileActivity)
            {
                // History is offered only for files stored here; for a LinkedFile, EnableHistory
                // is false, although the version list is still loaded.
                ViewData["EnableHistory"] = 
                    !(Backend.Current.Files.Get(((ShareFileActivity)activity).FileId, false) is LinkedFile );
                ViewData["Versions"] =
                    Backend.Current.Files.ListFileVersions(((ShareFileActivity)activity).FileId);
                return View("EditFile", activity);
            }

            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Lists the stored versions of the file behind a ShareFileActivity; any other activity
        /// type gives 404. Unlike Edit, no stream id is compared, so only the activity's own feed
        /// is resolved.
        /// </summary>
        public ActionResult FileVersions(Guid activityId)
        {
            Activity activity;
            IFeed activityStream;

            AccessLevel activityAccess;

            Utility.ResolveActivity(activityId, out activity, out activityStream, out activityAccess);

            if (activity is ShareFileActivity)
            {
                ViewData["Versions"] =
                    Backend.Current.Files.ListFileVersions(((ShareFileActivity)activity).FileId);
                return View("FileVersions", activity);
            }

            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Child action that turns a UTC timestamp into text such as "3 minutes ago". The local
        /// clock is converted back to UTC before subtracting, so the span is measured entirely in
        /// UTC. Thresholds are checked in order: under 5 minutes, under 1 hour, under 2 days, under
        /// 90 days, and otherwise a date. A timestamp in the future gives a negative span, which is
        /// below 5 minutes and so shows as just now.
        /// </summary>
        [ChildActionOnly]
        public ActionResult RelativeTime(DateTime timeUtc)
        {
            var now = DateTime.Now;
            var span = now.ToUniversalTime() - timeUtc;
            var display = "";
            if (span.CompareTo(TimeSpan.FromMinutes(5)) < 0)
            {
                display = HttpUtility.HtmlEncode(Strings.JustNow);
            }
            else if (span.CompareTo(TimeSpan.FromHours(1)) < 0)
            {
                // Convert.ToInt32 rounds half to even rather than down: 5.5 minutes shows as 6 and
                // 6.5 also as 6, while 59.7 minutes shows as 60 because the one-hour threshold has
                // not been reached yet.
                int minutes = Convert.ToInt32(span.TotalMinutes);
                // The singular unit word is chosen only when the rounded count is exactly 1; the
                // unit word is HTML-encoded before it is placed into the Ago format string.
                string minuteStr = HttpUtility.HtmlEncode(minutes != 1 ? Strings.Minutes : Strings.Minute);
                display = string.Format(Strings.Ago, minutes, minuteStr);
            }
            else if (span.CompareTo(TimeSpan.FromDays(2)) < 0)
            {
                // Hours run from 1 to 48 after rounding; 36 hours 20 minutes gives 36 hours rather
                // than switching to days, since days begin only at the 2-day mark.
                int hours = Convert.ToInt32(span.TotalHours);
                string hourStr = HttpUtility.HtmlEncode(hours != 1 ? Strings.Hours : Strings.Hour);
                display = string.Format(Strings.Ago, hours, hourStr);
            }
            else if (span.CompareTo(TimeSpan.FromDays(90)) < 0)
            {
                // Days run from 2 to 90 after rounding; 89.6 days shows as 90 days, and only a
                // span of a full 90 days falls through to a date.
                int days = Convert.ToInt32(span.TotalDays);
                string dayStr = HttpUtility.HtmlEncode(days != 1 ? Strings.Days : Strings.Day);
                display = string.Format(Strings.Ago, days, dayStr);
            }
            else
            {
                // From 90 days on, no age is shown; the timestamp itself is converted to server
                // local time and printed as a short date in the current culture.
                display = timeUtc.ToLocalTime().ToShortDateString();
            }

            return Content(display);
        }

        /// <summary>
        /// Returns one page of notifications for the current user: either older ones after
        /// previousKey, or the latest ones when sinceKey asks for them. It answers 404 when no
        /// connection string is configured and 403 for anonymous users. When the client already
        /// holds the latest set, 304 is thrown, so the caller can keep what it has.
        /// </summary>
        public ActionResult NotificationSet(string sinceKey, string previousKey, string isFullScreen, string versionKey, string type, string groupBy, int pageSize = 20)
        {
            if (PulseConfiguration.Current.ConnectionString == null)
                {
                    throw new HttpException(404, "Resource Not Found");
                }

            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }

            
            NotificationSet notificationSet = null;
            bool fullScreen = false;
            // Only the exact string "1" turns on full-screen; any other value, including "true",
            // leaves it off.
            if ( !String.IsNullOrWhiteSpace(isFullScreen) && isFullScreen.Equals("1"))
                fullScreen = true;

            ViewData["filter"] = type;
            ViewData["GroupBy"] = groupBy;
            // previousKey takes precedence over sinceKey. The type string is parsed
            // case-insensitively into NotificationFilter, with null meaning "all"; a name not in
            // the enum makes Enum.Parse throw ArgumentException.
            if ( !String.IsNullOrWhiteSpace(previousKey))
            {
                notificationSet = Backend.Current.Activities.ListPreviousNotifications((NotificationFilter)Enum.Parse(typeof(NotificationFilter), type ?? "all", true), previousKey, pageSize);
            }
            else if (!String.IsNullOrWhiteSpace(sinceKey))
            {
                // sinceKey "new" always fetches the recent set. Any other key fetches it only if
                // the backend reports notifications newer than that key, or if the client's
                // versionKey differs from Utility.GetVersionHash. A client whose versionKey
                // differs therefore receives a fresh set even when there are no new notifications.
                if (sinceKey == "new")
                {
                    notificationSet = Backend.Current.Activities.ListRecentNotifications((NotificationFilter)Enum.Parse(typeof(NotificationFilter), type ?? "all", true), null, pageSize );
                }
                else if (Backend.Current.Activities.HasNewNotifications(sinceKey) || versionKey != Utility.GetVersionHash())
                {
                    notificationSet = Backend.Current.Activities.ListRecentNotifications((NotificationFilter)Enum.Parse(typeof(NotificationFilter), type ?? "all", true), null, pageSize);
                }
                else
                {
                    throw new HttpException(304, "Not Modified");
                }
            }
            else
            {
                // With neither key given there is nothing to page from, and the request is also
                // answered with 304.
                throw new HttpException(304, "Not Modified");
            }

            // The unread total is computed on every path that reaches this point, after the set
            // has been chosen.
            ViewData["UnreadTotal"] = Backend.Current.Activities.GetUnreadNotificationCount();

            if (notificationSet != null)
            {
                ViewData["FullScreen"] = fullScreen;
                ViewData["SinceKey"] = sinceKey;
                ViewData["PreviousKey"] = previousKey;
                return View("NotificationSet", notificationSet);
            }

            // A null set from the backend ends in 404.
            throw new HttpException(404, "Resource Not Found");
        }

        [ChildActionOnly]
        public ActionResult MyNav(string id)
        {
            // Builds the navigation panel. StreamsController.InitViewsAndFilters fills view and
            // filter entries from the request first; unread notifications, client apps, saved feed
            // views and the unread counts are added after it.
            StreamsController.InitViewsAndFilters(Request, ViewData);

            ViewData["Notifications"] = Backend.Current.Notifications.ListUnreadNotificationsByClient();

            ViewData["Apps"] = Backend.Current.Access.ListClientApps();
            ViewData["Views"] = Backend.Current.Feeds.ListFeedViews();
            // Unread messages are summed across every conversation returned by
            // ListConversations(true); an empty list sums to 0.
            ViewData["UnreadMessages"] = Backend.Current.Feeds.ListConversations(true).Sum(x => x.UnreadMessages);
            ViewData["UnreadNotifications"] = Backend.Current.Activities.GetUnreadNotificationCount();
            return View("MyNav");
        }

        /// <summary>
        /// Renders a single activity's image view. The activity is passed on whatever its type, and
        /// the access level from ResolveActivity decides CanComment.
        /// </summary>
        public ActionResult ImageDisplay(Guid activityId)
        {
            Activity activity;
            IFeed activityStream;
            AccessLevel activityStreamAccess;

            Utility.ResolveActivity(activityId, out activity, out activityStream, out activityStreamAccess);
            ViewData["CanComment"] = activityStreamAccess <= AccessLevel.Publish;

            return View("ImageDisplay", activity);
        }

        public ActionResult PhotoDisplay(Guid? activityId, string isNavigating)
        {
            Activity activity;
            IFeed activityStream;
            AccessLevel activityStreamAccess;
            
            // A missing activityId is passed on as Guid.Empty, which leaves it to ResolveActivity
            // to decide what an empty id means.
            Utility.ResolveActivity(activityId ?? Guid.Empty, out activity, out activityStream, out activityStreamAccess);
            ViewData["CanComment"] = activityStreamAccess <= AccessLevel.Publish;
            // isNavigating reaches the view as raw text, without parsing.
            ViewData["IsNavigating"] = isNavigating;
            
            return View("PhotoDisplay", activity);
        }

        /// <summary>
        /// Shows suggested accounts, pages and lists that the current user does not follow yet. The
        /// plain text "None" is returned instead of a view in three cases: when no connection
        /// string is configured, when there are no new suggestions, and when every suggested stream
        /// is already followed.
        /// </summary>
        public ActionResult SuggestedFeed()
        {
            if (PulseConfiguration.Current.ConnectionString == null)
            {
                return Content("None");
            }

            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }

            var suggestedFeeds = Backend.Current.Feeds.ListNewSuggestedFeed();
            if (suggestedFeeds.Count == 0)
            {
                return Content("None");
            }

            var accounts = new List<Account>();
            var pages = new List<PageSummary>();
            var lists = new List<ListSummary>();
            List<UserAccount> accountFollows = null; 
            List<PageSummary> pageFollows = null;
            List<ListSummary> listFollows = null;
            // Each suggestion holds several feeds, and all of them are flattened into three lists
            // by stream type. Each list is kept free of duplicates by FeedId; for example, if two
            // suggestions both contain page P and the user does not follow it, pages holds P once.
            // Streams of any other type are ignored.
            foreach (var suggestedFeed in suggestedFeeds)
            {
                foreach (var filter in suggestedFeed.Feeds)
                {
                    var stream = Backend.Current.Feeds.GetStreamByFeed(filter.FeedId);
                    if (stream is Account)
                    {
                        // The user's follow lists are loaded lazily, once per stream type and only
                        // when a stream of that type first appears. A suggestion made only of
                        // pages therefore never queries account or list follows.
                        if (accountFollows == null)
                        {
                            accountFollows = Backend.Current.Feeds.ListUserFollowingForAccount(PulseContext.Current.SecurityContext.Account.Id);
                        }

                        // The user's own account is never suggested; pages and lists have no such
                        // check.
                        if (stream.FeedId != PulseContext.Current.SecurityContext.Account.FeedId)
                        {
                            if (!accountFollows.Any(x => x.FeedId == stream.FeedId))
                            {
                                if (!accounts.Any(x => x.FeedId == stream.FeedId))
                                    accounts.Add((Account)stream);
                            }
                        }
                    }
                    else if (stream is PageSummary)
                    {
                        if (pageFollows == null)
                        {
                            pageFollows = Backend.Current.Feeds.ListPageFollowingForAccount(PulseContext.Current.SecurityContext.Account.Id, true);
                        }

                        if (!pageFollows.Any(x => x.FeedId == stream.FeedId))
                        {
                            if (!pages.Any(x => x.FeedId == stream.FeedId))
                                pages.Add((PageSummary)stream);
                        }

                    }
                    else if (stream is ListSummary)
                    {
                        if (listFollows == null)
                        {
                            listFollows = Backend.Current.Feeds.ListListFollowingForAccount(PulseContext.Current.SecurityContext.Account.Id);
                        }

                        if (!listFollows.Any(x => x.FeedId == stream.FeedId))
                        {
                            if (!lists.Any(x => x.FeedId == stream.FeedId))
                                lists.Add((ListSummary)stream);
                        }
                    }
                }
            }

            ViewData["SuggestedAccount"] = accounts;
            ViewData["SuggestedTag"] = lists;
            ViewData["SuggestedPage"] = pages;
            ViewData["SuggestedFeeds"] = suggestedFeeds;

            if (accounts.Count + lists.Count + pages.Count == 0)
            {
                // mark them as read even though feeds are already removed
                foreach (var feed in suggestedFeeds)
                {
                    Backend.Current.Feeds.MarkSuggestedFeedAsRead(feed.Id,PulseContext.Current.SecurityContext.Account.Id);
                }
                return Content("None");
            }

            return View("SuggestedFeed");
        }

        public ActionResult CrmFieldList()
        {
            return View("CrmFieldList");
        }

        /// <summary>
        /// Renders one page of activities for a stream. It picks the data source from viewId, the
        /// stream's entity type and, for a user's own stream, the requested view. It also settles
        /// ordering and task filtering, saves some choices to cookies, groups follow notifications
        /// and picks a template by filter. When no branch produces a set, 404 is thrown.
        /// </summary>
        public ActionResult ActivitySet(Guid streamId, 
            string sinceKey, 
            string previousKey, 
            [DefaultValue(ActivityView.Timeline)] ActivityView view,
            [DefaultValue(ActivityFilter.All)] ActivityFilter filter,
            [DefaultValue(QuestionsActivityView.New)] QuestionsActivityView questionFilter,
            Guid? feedId = null, Guid? viewId = null,  string taskFilter =  "", string tagIds = "", string order="")
        {
            IFeed feed;
            AccessLevel streamAccess;
            Utility.ResolveFeed(streamId, out feed, out streamAccess);
            ActivityOrder activityOrder = ActivityOrder.RecentActivities;

            // Automatically order by due date for tasks
            if (string.IsNullOrEmpty(order))
            {
                if (filter == ActivityFilter.Tasks)
                {
                    activityOrder = ActivityOrder.DueDate;
                }
                else
                {
                    activityOrder = ActivityOrder.RecentActivities;
                }
            }
            else
            {
                // An explicit order is parsed with the case-sensitive Enum.TryParse, which accepts
                // enum names or numeric text. When parsing fails, TryParse sets activityOrder to
                // the enum's default value, replacing the assignment just above.
                activityOrder = ActivityOrder.RecentActivities;
                Enum.TryParse(order, out activityOrder);
            }


            // Save the setting in a cookie for removable filters only
            TaskFilter tFilter = TaskFilter.MyTasks;

            // Task filtering applies only to the Tasks filter; for every other filter tFilter
            // stays MyTasks and is still passed to the backend calls. An empty taskFilter becomes
            // "MyTasks", and an unparsable one leaves tFilter at the enum default, because
            // TryParse overwrites it on failure.
            if (filter == ActivityFilter.Tasks)
            {
                if (taskFilter == "")
                {
                    taskFilter = TaskFilter.MyTasks.ToString();
                }

                Enum.TryParse(taskFilter, out tFilter);
                Response.AppendCookie(new HttpCookie("activityOrder", activityOrder.ToString()) { Expires = DateTime.MaxValue }); // Save the Order cookie for all tasks, the default order is due date
                Response.AppendCookie(new HttpCookie("taskFilter", taskFilter.ToString()) { Expires = DateTime.MaxValue }); // Save the Filter cookie for all tasks, the default filter is MyTasks
            }


            // ViewData receives the raw taskFilter text. That text is "" for filters other than
            // Tasks, and can differ from the parsed tFilter when it does not parse.
            ViewData["TaskFilter"] = taskFilter;
            ViewData["Order"] = activityOrder;
            ViewData["TagIds"] = tagIds;

            ActivitySet activitySet = null;
            ViewData["postToStreamId"] = streamId;
            ViewData["IsPublic"] = true;

            var skip = 0;
            // previousKey is a numeric skip offset here, not a key: text that is not an integer
            // makes Convert.ToInt32 throw FormatException. With no previousKey, skip is 0 and the
            // first page is loaded.
            if (previousKey != null)
                skip = Convert.ToInt32(previousKey);

            ViewData["CanComment"] = streamAccess <= AccessLevel.Publish;
            // A saved feed view, when given, takes over the data source completely: neither the
            // stream's type nor the view parameter is consulted.
            if (viewId.HasValue)
            {
                var feedView = Backend.Current.Feeds.GetFeedView(viewId.Value);

                activitySet = Backend.Current.Activities.Cache.ListActivitiesFromFeedView(feedView, filter, tFilter, skip);
            }
            else if (feed.EntityTypeId == Pulse.Data.DatabaseConstants.EntityTypes.User ||
                     feed.EntityTypeId == Pulse.Data.DatabaseConstants.EntityTypes.System)
            {
                ViewData["feedName"] = feed.Name;
                var account = (Account) Backend.Current.Feeds.GetStreamByFeed(feed);

                // For the owner of a user or system stream, the view selects the source. Personal
                // reads subscriptions, ReadLater and Timeline read the matching feed filters,
                // TopNews takes no filter or skip, and Mentions and Author read by account. Any
                // other view value leaves activitySet null and ends in 404.
                if (PulseContext.Current.SecurityContext.Is(feed))
                {
                    ViewData["showOptions"] = true;
                    if (view == ActivityView.Personal)
                    {
                        activitySet = Backend.Current.Activities.Cache.ListMyActivitiesFromSubscriptions(
                            filter,
                            questionFilter, tFilter, skip);
                    }
                    else if (view == ActivityView.ReadLater)
                    {
                        var readLaterFilter = Backend.Current.Feeds.GetFeedFilter(feed, FeedType.ReadLater);
                        activitySet = Backend.Current.Activities.Cache.ListFeedActivities(readLaterFilter, filter, questionFilter, tFilter, skip);
                    }
                    else if (view == ActivityView.Timeline)
                    {
                        var primaryFilter = Backend.Current.Feeds.GetFeedFilter(feed, FeedType.Primary);
                        activitySet = Backend.Current.Activities.Cache.ListFeedActivities(primaryFilter, filter, questionFilter, tFilter, skip);
                    }
                    else if (view == ActivityView.TopNews)
                    {
                        // Top news ignores filter and paging, so showOptions is turned back off
                        // for it; Mentions turns it off as well.
                        ViewData["showOptions"] = false;
                        activitySet = Backend.Current.Activities.Cache.ListActivitiesFromTopNews();
                    }
                    else if (view == ActivityView.Mentions)
                    {
                        ViewData["showOptions"] = false;
                        activitySet = Backend.Current.Activities.Cache.ListActivitiesFromMentions(account, filter, tFilter, skip);
                    }
                    else if (view == ActivityView.Author)
                    {
                        activitySet = Backend.Current.Activities.Cache.ListActivitiesByAuthor(account, filter, questionFilter, tFilter, skip);
                    }

                    // The last chosen view is stored in a cookie that never expires. Timeline and
                    // Author are excluded, so choosing either of them never overwrites the stored
                    // value.
                    if (view != ActivityView.Timeline && view != ActivityView.Author)
                    {
                        Response.AppendCookie(new HttpCookie("lastView", view.ToString()) { Expires = DateTime.MaxValue });
                    }
                }
                else
                {
                    // Other viewers of a user or system stream see either that account's authored
                    // activities or its primary feed; Personal, ReadLater and the other owner
                    // views fall back to the primary feed.
                    if (view == ActivityView.Author)
                    {
                        activitySet = Backend.Current.Activities.Cache.ListActivitiesByAuthor(account, filter, questionFilter, tFilter, skip);
                    }
                    else
                    {
                        var userFilter = Backend.Current.Feeds.GetFeedFilter(feed, FeedType.Primary);
                        activitySet = Backend.Current.Activities.Cache.ListFeedActivities(userFilter, filter, questionFilter, tFilter, skip);
                    }
                }
            }
            else if (feed.EntityTypeId == Pulse.Data.DatabaseConstants.EntityTypes.Tag)
            {
                ViewData["feedName"] = feed.Name;
                // Tag feeds are lists: the stream returned for them is cast to ListSummary and its
                // list activities are read.
                var tag = (ListSummary) Backend.Current.Feeds.GetStreamByFeed(feed);
                activitySet = Backend.Current.Activities.Cache.ListListActivities(tag, filter, questionFilter, tFilter, skip);
            }
            else
            {
                // Every other entity type reads its primary feed filter. Only this branch computes
                // IsPublic and CanTag; tagging needs access at View or any level sorting below it.
                ViewData["feedName"] = feed.Name;
                var feedFilter = Backend.Current.Feeds.GetPrimaryFeedFilter(feed);
                ViewData["IsPublic"] = Backend.Current.Feeds.IsPublic(feedFilter);
                ViewData["CanTag"] = streamAccess <= AccessLevel.View;
                activitySet = Backend.Current.Activities.Cache.ListFeedActivities(feedFilter, filter, questionFilter, tFilter, skip);
            }

            if (activitySet != null)
            {
                // Follow events are grouped per poster before display. This runs only when the
                // page holds activities, so for an empty page the four grouping entries in
                // ViewData stay unset.
                if (activitySet.Activities != null && activitySet.Activities.Count != 0)
                {
                    // User follows count as equal when they name the same account, so a poster who
                    // followed one user twice shows once. System follows must also match
                    // ReferencedFeedId before they merge.
                    ViewData["UserFollowNotifications"] = getGroupedActivities<AccountRelatedActivity, DateTime>(
                        activitySet,
                        x => x.AccountRelatedActivityType == AccountRelatedActivities.FollowAccount && x.ReferencedAccount is UserAccount,
                        x => x.PostedUtc,
                        (x, y) => x.ReferencedAccount.Id == y.ReferencedAccount.Id
                    );

                    ViewData["SystemFollowNotifications"] = getGroupedActivities<AccountRelatedActivity, DateTime>(
                        activitySet,
                        x => x.AccountRelatedActivityType == AccountRelatedActivities.FollowAccount && x.ReferencedAccount is SystemAccount,
                        x => x.PostedUtc,
                        (x, y) => x.ReferencedAccount.Id == y.ReferencedAccount.Id && x.ReferencedFeedId == y.ReferencedFeedId
                    );

                    ViewData["PageFollowNotifications"] = getGroupedActivities<PageRelatedActivity, DateTime>(
                        activitySet,
                        x => x.PageRelatedActivityType == PageRelatedActivities.FollowPage,
                        x => x.PostedUtc,
                        (x, y) => x.ReferencedPage.Id == y.ReferencedPage.Id
                    );

                    ViewData["ListFollowNotifications"] = getGroupedActivities<ListRelatedActivity, DateTime>(
                        activitySet,
                        x => x.ListRelatedActivityType == ListRelatedActivities.FollowList,
                        x => x.PostedUtc,
                        (x, y) => x.ReferencedList.Id == y.ReferencedList.Id
                    );
                }

                ViewData["View"] = view;
                ViewData["Filter"] = filter;
                ViewData["DetailView"] = false;
                ViewData["SinceKey"] = sinceKey;
                ViewData["PreviousKey"] = previousKey;
                ViewData["ActivitySet"] = activitySet;
                // The template depends only on the filter: images, files and tasks each have their
                // own, and everything else uses ActivitySet.
                if (filter == ActivityFilter.Images) 
                    return View("ImagesActivitySet", activitySet);
                else if (filter == ActivityFilter.Files)
                {
                    // If no skip contents, include the header. Otherwise skip the header which indicates this call is from Load More.
                    if (skip > 0)
                        ViewData["SkipHeader"] = true;
                    return View("FilesActivitySet", activitySet);
                }
                else if (filter == ActivityFilter.Tasks)
                    return View("Tasks", activitySet);
                return View("ActivitySet", activitySet);
            }

            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Returns, as plain text, the number of activities newer than sinceKey for the source that
        /// ActivitySet would read; callers use it for polling. A missing streamId returns "0"
        /// without querying, and so does a user stream viewed by someone who cannot view public
        /// content.
        /// </summary>
        public ActionResult RecentActivitySetCount(Guid? streamId, string sinceKey, [DefaultValue(ActivityView.Timeline)] ActivityView view, [DefaultValue(ActivityFilter.All)] ActivityFilter filter, Guid? viewId = null, Guid? feedId = null)
        {
            if (streamId == null)
            {
                return Content("0");
            }

            IFeed feed;
            AccessLevel streamAccess;
            Utility.ResolveFeed(streamId.Value, out feed, out streamAccess);

            if (feed.EntityTypeId.Equals(Pulse.Data.DatabaseConstants.EntityTypes.User) && PulseContext.Current.SecurityContext.CanViewPublicContent == false)
                return Content("0");

            long count;
            // Branches are tried in order and the first match wins: saved view, own Personal view
            // with no feedId, tag list, any given feedId (primary filter), ReadLater, Mentions,
            // then the primary filter. For example, a tag stream with feedId set still counts list
            // activities, because the tag test comes first.
            if (viewId != null)
            {
                count = Backend.Current.Activities.CountNewActivitiesFromFeedView(viewId.Value, sinceKey, filter);
            }
            else if (PulseContext.Current.SecurityContext.Is(feed) && view == ActivityView.Personal && feedId == null)
            {
                count = Backend.Current.Activities.CountNewActivitiesFromSubscriptions(PulseContext.Current.SecurityContext.Account, sinceKey, filter);
            }
            else if (feed.EntityTypeId == Pulse.Data.DatabaseConstants.EntityTypes.Tag)
            {
                // Tag (list)
                var listSummary = (ListSummary)Backend.Current.Feeds.GetStreamByFeed(feed);
                count = Backend.Current.Activities.CountNewActivitiesForStream(listSummary, sinceKey, filter);
            }
            else if (feedId != null)
            {
                var feedFilter = Backend.Current.Feeds.GetPrimaryFeedFilter(feed);
                count = Backend.Current.Activities.CountNewActivitiesForFeedFilter(feedFilter, sinceKey, filter);
            }
            else if (view == ActivityView.ReadLater)
            {
                count = Backend.Current.Activities.CountNewActivitiesForFeedFilter(Backend.Current.Feeds.GetFeedFilter(feed, FeedType.ReadLater), sinceKey, filter);
            }
            else if (view == ActivityView.Mentions)
            {
                var account = (Account)Backend.Current.Feeds.GetStreamByFeed(feed);
                // Mentions are counted by the stream id itself rather than through a feed filter.
                count = Backend.Current.Activities.CountNewAccountActivitiesFromMentions(streamId.Value, sinceKey, filter);
            }
            else
            {
                var feedFilter = Backend.Current.Feeds.GetPrimaryFeedFilter(feed);
                count = Backend.Current.Activities.CountNewActivitiesForFeedFilter(feedFilter, sinceKey, filter);
            }

            return Content(count.ToString());
        }

        /// <summary>
        /// Selects the activities of type T that satisfy where, sorts them ascending by orderBy and
        /// buckets them by the poster's account id. Within a bucket an activity is added only if no
        /// earlier one is equal under equal, so the oldest of each duplicate set is kept. Example:
        /// if A follows B at 9:00 and again at 10:00, A's bucket holds only the 9:00 item. Every
        /// matching activity must have a non-null PostedBy, and posters with no match get no key.
        /// </summary>
        private Dictionary<Guid, List<T>> getGroupedActivities<T, S>(ActivitySet activitySet, Func<T, bool> where, Func<T, S> orderBy, Func<T, T, bool> equal) where T : Activity
        {
            var grouped = new Dictionary<Guid, List<T>>();
            foreach (var activity in from x in activitySet.Activities.OfType<T>().Where(@where) orderby orderBy(x) select x)
            {
                if (!grouped.ContainsKey(activity.PostedBy.Id))
                {
                    grouped[activity.PostedBy.Id] = new List<T>();
                }

                // The duplicate test scans the whole bucket for each activity, so its cost grows
                // with the square of a bucket's size.
                if (!grouped[activity.PostedBy.Id].Any(x => equal(x, activity)))
                {
                    grouped[activity.PostedBy.Id].Add(activity);
                }
            }

            return grouped;
        }

        /// <summary>
        /// Administrator-only editor for a suggested feed. A null or blank Id opens an empty
        /// editor, while an Id that is not a Guid, or an unknown suggestion, gives 404. For an
        /// existing suggestion, each member feed is resolved to its stream for display.
        /// </summary>
        public ActionResult EditSuggestedFeed(String Id)
        {   
            if (!PulseContext.Current.SecurityContext.IsAdministrator)
                throw new HttpException(403, "Forbidden");
            if (!String.IsNullOrWhiteSpace(Id))
            {
                Guid id;
                if (!Guid.TryParse(Id, out id))
                    throw new HttpException(404, "Resource Not Found");
                var feed = Backend.Current.Feeds.GetSuggestedFeed(id);
                if (feed == null)
                    throw new HttpException(404, "Resource Not Found");
                ViewData["SuggestedFeed"] =  feed.Feeds.Select(x => Backend.Current.Feeds.GetStreamByFeed(x.FeedId)).ToList();
            }
            return View("EditSuggestedFeed");
        }

        /// <summary>
        /// ValidateInput(false) lets the search text through the framework's request validation
        /// even when it contains markup characters. Users and pages are capped at 10 results each,
        /// starting from the first; lists, systems and questions are requested without take or skip
        /// arguments.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult GlobalSearchResults(string searchText)
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

            var totalUsers = 0;    
            var totalPages = 0;
            var totalLists = 0;
            var totalSystems = 0;

            ViewData["SearchText"] = searchText;
            ViewData["Users"] = Backend.Current.Accounts.FindUsers(searchText, out totalUsers, true, take: 10, skip: 0);

            // Context is set to current account
            ViewData["Pages"] = Backend.Current.Feeds.FindPages(searchText, PulseContext.Current.SecurityContext.Account, out totalPages, 10, 0);
            ViewData["Lists"] = Backend.Current.Feeds.FindLists(searchText, out totalLists);
            ViewData["Systems"] = Backend.Current.Accounts.FindSystems(searchText, out totalSystems);
            ViewData["Questions"] = Backend.Current.Activities.FindQuestions(searchText);
            return View("GlobalSearchResults");
        }

        /// <summary>
        /// Feeds the mention picker with up to four users, four pages and four files. A blank query
        /// or a lone "@" renders the view with no results and no SearchText. searchText must not be
        /// null, since Trim is called on it directly.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult MentionSearchResults(string searchText, string tagBox)
        {
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }

            var totalRows = 0;
            if (searchText.Trim() != "@" && searchText.Trim() != "")
            {
                ViewData["Users"] = Backend.Current.Accounts.FindUsers(searchText, out totalRows, false, null, false, 4, 0);
                ViewData["Pages"] = Backend.Current.Feeds.FindPages(searchText, PulseContext.Current.SecurityContext.Account, out totalRows, 4, 0);
                ViewData["Files"] = Backend.Current.Activities.FindFiles(searchText, PulseContext.Current.SecurityContext.Account, out totalRows, 4, 0);
                
                ViewData["SearchText"] = searchText;
                ViewData["tagBox"] = tagBox;
            }

            return View("MentionSearchResults");
        }

        /// <summary>
        /// Child action listing pages for a search or browse screen; it reads its options from the
        /// query part of rawUrl instead of from bound parameters. The search and browse cases both
        /// go through FindPages, with the parsed view type passed along.
        /// </summary>
        [ChildActionOnly]
        [ValidateInput(false)]
        public ActionResult GroupSearchResults(string rawUrl, string customDetail = null, int pagingSize = 10)
        {
            //swtich to using request obj from child action. 
            string[] urlParams = new string[0];
            // Everything after the first "?" is split on "&", and each piece is split at its first
            // "=". Pieces without "=" are dropped, and a repeated key keeps its last value. For
            // "/x?s=a%20b&pagenum=2&view=top" this gives s "a%20b", pagenum "2" and view "top".
            // Keys are matched case-sensitively, and rawUrl must not be null.
            if (rawUrl.IndexOf("?") != -1)
                urlParams = rawUrl.Substring(rawUrl.IndexOf("?") + 1).Split('&');

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            foreach (string param in urlParams)
            {
                if (param.IndexOf("=") != -1)
                    parameters[param.Substring(0, param.IndexOf("="))] = param.Substring(param.IndexOf("=") + 1);
            }

            int currentPage = 0;
            // A pagenum that is not an integer makes TryParse set currentPage to 0.
            if (parameters.ContainsKey("pagenum"))
                    Int32.TryParse(parameters["pagenum"], out currentPage);

            string view = "new";
            if (parameters.ContainsKey("view"))
                view = parameters["view"];

            // Only s is URL-decoded. Its blank test runs on the still-encoded value, so "%20"
            // passes the test and then decodes to a single space.
            string searchText = "";
            if (parameters.ContainsKey("s"))
                if (parameters["s"].Trim() != "")
                    searchText = Server.UrlDecode(parameters["s"]);

            int rowsTotal = 0;
            EntityListViewType viewType;
            try
            {
                // The view name is matched case-insensitively, and Enum.Parse also accepts numeric
                // text; anything else becomes a ValidationPulseException that names the view.
                viewType = (EntityListViewType)Enum.Parse(typeof(EntityListViewType), view, true);
            }
            catch
            {
                throw new ValidationPulseException(string.Format("View ({0}) is not supported", view));
            }

            var dataSource = Backend.Current.Feeds.FindPages(searchText, PulseContext.Current.SecurityContext.Account, out rowsTotal, pagingSize, currentPage, viewType);
            
            //initial the follower stats for each page, Most view will show this information
            var followStats = new Dictionary<Guid, FollowerStats>();

            // A page that already carries counts is turned into stats directly, with 0 as the
            // third figure; only a page without a Followers value costs an extra
            // GetPageFollowerStats call. A page with Followers set must also have Updates set,
            // since its Value is read. Dictionary.Add throws ArgumentException if the same page id
            // appears twice.
            foreach (PageSummary page in dataSource)
            {
                if (page.Followers == null)
                    followStats.Add(page.Id, Backend.Current.Feeds.GetPageFollowerStats(page.Id));
                else
                    followStats.Add(page.Id, new PageFollowerStats(page.Updates.Value, page.Followers.Value, 0));
            }

            //for new adition, view single row with CreatedUtc info
            if (viewType.Equals(EntityListViewType.New))
                customDetail = "CreatedUtc";
            

            // For the New view, CustomDetail is forced to "CreatedUtc", whatever the caller
            // passed.
            ViewData["CustomDetail"] = customDetail;
            ViewData["FollowerStats"] = followStats;
            ViewData["RowsTotal"] = rowsTotal;
            ViewData["CurrentPage"] = currentPage;

            return View("GroupSearchResults", dataSource);
           
        }

        /// <summary>
        /// Child action listing people, with the same rawUrl parsing, pagenum handling and view
        /// rules as GroupSearchResults. Non-blank search text goes to FindUsers, and otherwise
        /// ListUsers browses by view type; pagenum is passed unchanged to whichever call runs.
        /// </summary>
        [ValidateInput(false)]
        [ChildActionOnly]
        public ActionResult PeopleSearchResults(string rawUrl, string customDetail = null, int pagingSize = 10)
        {
            // I have to switch to using the Request object from custom attribute. 
            // Otherwise I cannot take advantage of the OutputCache for ChildActionOnly.
            string[] urlParams = new string[0]; 
            if (rawUrl.IndexOf("?") != -1)
                urlParams = rawUrl.Substring(rawUrl.IndexOf("?") + 1).Split('&');
        
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            foreach (string param in urlParams)
            {
                if (param.IndexOf("=") != -1)
                    parameters[param.Substring(0, param.IndexOf("="))] = param.Substring(param.IndexOf("=") + 1);
            }

            int currentPage = 0;
            if (parameters.ContainsKey("pagenum"))
                Int32.TryParse(parameters["pagenum"], out currentPage);

            string view = "new";
            if (parameters.ContainsKey("view"))
                view = parameters["view"];

            string searchText = "";
            if (parameters.ContainsKey("s"))
                if (parameters["s"].Trim() != "")
                    searchText = Server.UrlDecode(parameters["s"]);

            int rowsTotal = 0;

            //initial the dataSource set
            var dataSource = new List<UserAccount>();

            //initial customer id list, used for scoping the sensitive information
            var customerIds = new List<Guid>();

            EntityListViewType viewType;
            try
            {
                viewType = (EntityListViewType)Enum.Parse(typeof(EntityListViewType), view, true);
            }
            catch
            {
                throw new ValidationPulseException(string.Format("View ({0}) is not supported", view));
            }

            //search for users who match the search text, otherwise list users for the view
            if (searchText.Trim() != "")
                dataSource = Backend.Current.Accounts.FindUsers(searchText, out rowsTotal, true, true, false, take: pagingSize, skip: currentPage);
            else
                dataSource = Backend.Current.Accounts.ListUsers(out rowsTotal, viewType, true, true, false, pagingSize, currentPage);
            
            //find the account if context user has private information to view
            var followStats = new Dictionary<Guid, FollowerStats>();
            // Each listed user costs one GetAccountFollowerStats call, made with false as the
            // second argument. Accounts for which CanViewPublicContent is false are collected in
            // CustomerIds, so the view can tell them apart.
            foreach (UserAccount account in dataSource)
            {
                followStats.Add(account.Id, Backend.Current.Accounts.GetAccountFollowerStats(account.Id, false));
                if (!Backend.Current.Accounts.CanViewPublicContent(account))
                    customerIds.Add(account.Id);
            }

            //for new adition, view single row with CreatedUtc info
            if (viewType.Equals(EntityListViewType.New))
                customDetail = "CreatedUtc";


            ViewData["CustomDetail"] = customDetail;
            ViewData["FollowerStats"] = followStats;
            ViewData["RowsTotal"] = rowsTotal;
            ViewData["CurrentPage"] = currentPage;
            ViewData["CustomerIds"] = customerIds;

            return View("PeopleSearchResults", dataSource);

        }

        /// <summary>
        /// Child action listing tags (lists), with the same rawUrl parsing as GroupSearchResults.
        /// The default view "New" is matched case-insensitively, like the others. Search text goes
        /// to FindLists, and otherwise ListLists browses by view type.
        /// </summary>
        [ChildActionOnly]
        [ValidateInput(false)]
        public ActionResult TagSearchResults(string rawUrl, string customDetail = null, int pagingSize = 10)
        {
            // I have to switch to using the Request object from custom attribute. 
            // Otherwise I cannot take advantage of the OutputCache for ChildActionOnly.
            string[] urlParams = new string[0];
            if (rawUrl.IndexOf("?") != -1)
                urlParams = rawUrl.Substring(rawUrl.IndexOf("?") + 1).Split('&');

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            foreach (string param in urlParams)
            {
                if (param.IndexOf("=") != -1)
                    parameters[param.Substring(0, param.IndexOf("="))] = param.Substring(param.IndexOf("=") + 1);
            }

            int currentPage = 0;
            if (parameters.ContainsKey("pagenum"))
                Int32.TryParse(parameters["pagenum"], out currentPage);

            string view = "New";
            if (parameters.ContainsKey("view"))
                view = parameters["view"];

            string searchText = "";
            if (parameters.ContainsKey("s"))
                if (parameters["s"].Trim() != "")
                    searchText = Server.UrlDecode(parameters["s"]);

            int rowsTotal = 0;

            //initial the dataSource set
            var dataSource = new List<ListSummary>();

            EntityListViewType viewType;
            try
            {
                viewType = (EntityListViewType)Enum.Parse(typeof(EntityListViewType), view, true);
            }
            catch
            {
                throw new ValidationPulseException(string.Format("View ({0}) is not supported", view));
            }

           //searchText return no results won't came into proc, so it is of safe to always look in dataSource here
            if (searchText.Trim() != "")
                dataSource = Backend.Current.Feeds.FindLists(searchText, out rowsTotal, take: pagingSize, skip: currentPage);
            else
                dataSource = Backend.Current.Feeds.ListLists(out rowsTotal,viewType,pagingSize, currentPage);


            //find the follower stat for tag folloing and top on the page
            var followStats = new Dictionary<Guid, ListFollowerStats>();
            // Each list costs one GetListFollowerStats call; there is no shortcut from counts on
            // the summary as there is for pages.
            foreach (ListSummary list in dataSource)
            {
                followStats.Add(list.Id, Backend.Current.Feeds.GetListFollowerStats(list.Id));
            }

            //for new adition, view single row with CreatedUtc info
            if (viewType.Equals(EntityListViewType.New))
                customDetail = "CreatedUtc";

            ViewData["CustomDetail"] = customDetail;
            ViewData["FollowerStats"] = followStats;
            ViewData["RowsTotal"] = rowsTotal;
            ViewData["CurrentPage"] = currentPage;
            
            return View("TagSearchResults", dataSource);

        }

        /// <summary>
        /// Returns one page of matching pages for a quick-search box, paged by the caller's
        /// pagingSize and currentPage; callers without public-content rights get 403.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult GroupMatchResults(string searchText, int pagingSize = 10, int currentPage = 0)
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

            var totalRows = 0;

            var matchObject = Backend.Current.Feeds.FindPages(searchText, PulseContext.Current.SecurityContext.Account, out totalRows, pagingSize, currentPage);

            return View("GroupMatchResults", matchObject);
        }

        /// <summary>
        /// Returns matching lists for the quick search; unlike the global search, it passes the
        /// current account id to FindLists.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult ListMatchResults(string searchText)
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

            var totalRows = 0;
            var matchObject = Backend.Current.Feeds.FindLists(searchText, out totalRows, PulseContext.Current.SecurityContext.Account.Id);
            return View("ListMatchResults", matchObject);
        }

        /// <summary>
        /// Child action listing system accounts, with the same rawUrl parsing and view rules as the
        /// other search lists. Search text goes to FindSystems, and otherwise ListSystems browses
        /// by view type, with follower stats fetched per system.
        /// </summary>
        [ChildActionOnly]
        [ValidateInput(false)]
        public ActionResult SystemSearchResults(string rawUrl, string customDetail = null, int pagingSize = 10)
        {
            // I have to switch to using the Request object from custom attribute. 
            // Otherwise I cannot take advantage of the OutputCache for ChildActionOnly.
            string[] urlParams = new string[0];
            if (rawUrl.IndexOf("?") != -1)
                urlParams = rawUrl.Substring(rawUrl.IndexOf("?") + 1).Split('&');

            var parameters = new Dictionary<string, string>();
            foreach (var param in urlParams)
            {
                if (param.IndexOf("=") != -1)
                    parameters[param.Substring(0, param.IndexOf("="))] = param.Substring(param.IndexOf("=") + 1);
            }

            var currentPage = 0;
            if (parameters.ContainsKey("pagenum"))
                Int32.TryParse(parameters["pagenum"], out currentPage);

            string view = "new";
            if (parameters.ContainsKey("view"))
                view = parameters["view"];

            var searchText = "";
            if (parameters.ContainsKey("s"))
                if (parameters["s"].Trim() != "")
                    searchText = Server.UrlDecode(parameters["s"]);

            int rowsTotal = 0;

            //initial the dataSource set
            var dataSource = new List<SystemAccount>();

            EntityListViewType viewType;
            try
            {
                viewType = (EntityListViewType)Enum.Parse(typeof(EntityListViewType), view, true);
            }
            catch
            {
                throw new ValidationPulseException(string.Format("View ({0}) is not supported", view));
            }


            //searchText return no results won't came into proc, so it is of safe to always look in dataSource here
            if (searchText.Trim() != "")
                dataSource = Backend.Current.Accounts.FindSystems(searchText, out rowsTotal, take: pagingSize, skip: currentPage);
            else
                dataSource = Backend.Current.Accounts.ListSystems(out rowsTotal, viewType, pagingSize, currentPage);

            //initialize the follower stats for the situation like the new added sytem with empty stats
            var followStats = new Dictionary<Guid, FollowerStats>();
            foreach (SystemAccount system in dataSource)
            {
                followStats.Add(system.Id, Backend.Current.Accounts.GetAccountFollowerStats(system.Id,false));
            }

            //for new adition, view single row with CreatedUtc info
            if (viewType.Equals(EntityListViewType.New))
                customDetail = "CreatedUtc";


            ViewData["CustomDetail"] = customDetail;
            ViewData["FollowerStats"] = followStats;
            ViewData["RowsTotal"] = rowsTotal;
            ViewData["CurrentPage"] = currentPage;

            return View("SystemSearchResults", dataSource);

        }

        /// <summary>
        /// Quick-search match list for system accounts, open to administrators only.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult SystemMatchResults(string searchText)
        {
            if (!PulseContext.Current.SecurityContext.IsAdministrator)
            {
                throw new HttpException(403, "Forbidden");
            }

            var totalRows = 0;
           
            var matchObject = Backend.Current.Accounts.FindSystems(searchText, out totalRows);
            return View("SystemMatchResults", matchObject);
        }

        /// <summary>
        /// Without public-content rights the action returns null, which ASP.NET MVC turns into an
        /// empty result, so nothing is rendered and no error is raised.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult QuestionMatchResults(string searchText)
        {
            if (PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                var matchObject = Backend.Current.Activities.FindQuestions(searchText);
                return View("QuestionMatchResults", matchObject);
            }
            return null;
        }

        /// <summary>
        /// Renders a single comment; any other activity type behind the id gives 404.
        /// hideActivityDelete defaults to false, so HideActivityDelete is set unless the bound
        /// value is null.
        /// </summary>
        public ActionResult Comment(string sinceKey, Guid commentId, bool? hideActivityDelete = false)
        {
            Activity comment;
            IFeed activityStream;
            AccessLevel activityStreamAccess;
            Utility.ResolveActivity(commentId, out comment, out activityStream, out activityStreamAccess);

            if (comment is CommentActivity)
            {
                if (hideActivityDelete != null)
                    ViewData["HideActivityDelete"] = (bool)hideActivityDelete;

                return View("Comment", comment);
            }
            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Follows the same pattern as Comment, accepting only an AnswerActivity.
        /// </summary>
        public ActionResult Answer(string sinceKey, Guid answerId, bool? hideActivityDelete = false)
        {
            Activity answer;
            IFeed activityStream;
            AccessLevel activityStreamAccess;
            Utility.ResolveActivity(answerId, out answer, out activityStream, out activityStreamAccess);

            if (answer is AnswerActivity)
            {
                if (hideActivityDelete != null)
                    ViewData["HideActivityDelete"] = (bool)hideActivityDelete;

                return View("Answer", answer);
            }
            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Renders the likes summary of a top-level activity. A direct request passes true as the
        /// last ResolveActivity argument, and a child action rendered inside another view passes
        /// false, so only top-level requests ask for the check noted below.
        /// </summary>
        public ActionResult LikesSummary(Guid activityId)
        {
            //watch out for nested actions
            Activity likes;
            IFeed activityStream;
            AccessLevel activityStreamAccess;
            bool sharePointHostedExternal = !ControllerContext.IsChildAction;

            // hook into sharepoint one-time authentication check.
            Utility.ResolveActivity(activityId, out likes, out activityStream, out activityStreamAccess, null, null, sharePointHostedExternal);

            // Only TopLevelActivity instances have a likes summary here; other types give 404.
            if (likes is TopLevelActivity)
            {
                return View("LikesSummary", likes);
            }
            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Uses the same resolution pattern as LikesSummary to render the shares summary.
        /// </summary>
        public ActionResult SharesSummary(Guid activityId)
        {
            Activity shares;
            IFeed shareStream;
            AccessLevel shareStreamAccess;
            bool sharePointHostedExternal = !ControllerContext.IsChildAction;

            // hook into sharepoint one-time authentication check.
            Utility.ResolveActivity(activityId, out shares, out shareStream, out shareStreamAccess, null, null, sharePointHostedExternal);

            if (shares is TopLevelActivity)
            {
                return View("SharesSummary", shares);
            }

            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Renders any activity type, with CanComment taken from the access level of the activity's
        /// own feed.
        /// </summary>
        public ActionResult Activity(Guid activityId)
        {
            Activity activity;
            IFeed activityStream;
            AccessLevel activityStreamAccess;
            Utility.ResolveActivity(activityId, out activity, out activityStream, out activityStreamAccess);
            ViewData["CanComment"] = activityStreamAccess <= AccessLevel.Publish;
            return View("Activity", activity);
        }

        /// <summary>
        /// Full likes list; the same child-action rule as in LikesSummary decides the last
        /// ResolveActivity argument.
        /// </summary>
        public ActionResult Likes(Guid activityId)
        {
            //watch out for nested actions
            Activity likes;
            IFeed activityStream;
            AccessLevel activityStreamAccess;
            bool sharePointHostedExternal = !ControllerContext.IsChildAction;

            // hook into sharepoint one-time authentication check.
            Utility.ResolveActivity(activityId, out likes, out activityStream, out activityStreamAccess, null, null, sharePointHostedExternal);

            if (likes is TopLevelActivity)
            {
                return View("Likes", likes);
            }
            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Renders a task inside a given stream. The task must belong to that same feed or 404 is
        /// thrown. The activity's type is not checked, and index is seeded with 0 for the view.
        /// </summary>
        public ActionResult Task(Guid activityId, Guid streamId)
        {
            IFeed stream;
            AccessLevel streamAccess;
            Utility.ResolveFeed(streamId, out stream, out streamAccess);
             
            Activity task;
            IFeed taskStream;
            AccessLevel taskStreamAccess;
            bool sharePointHostedExternal = !ControllerContext.IsChildAction;

            // hook into sharepoint one-time authentication check.
            Utility.ResolveActivity(activityId, out task, out taskStream, out taskStreamAccess, null, null, sharePointHostedExternal);

            if (stream.FeedId != taskStream.FeedId)
            {
                throw new HttpException(404, "Resource Not Found");
            }

            ViewData["PostToStreamId"] = stream.FeedId;

            ViewData["index"] = 0;

            return View("Task", task);
        }
        
        /// <summary>
        /// Renders the comment thread of a top-level activity. ShowAll and HideActivityDelete both
        /// default to false and are set unless bound as null.
        /// </summary>
        public ActionResult Comments(Guid activityId, bool? hideActivityDelete = false, bool? showAll = false)
        {
            //watch out for nested actions
            Activity comments;
            IFeed activityStream;
            AccessLevel activityStreamAccess;
            bool sharePointHostedExternal = !ControllerContext.IsChildAction;

            // hook into sharepoint one-time authentication check.
            Utility.ResolveActivity(activityId, out comments, out activityStream, out activityStreamAccess, null, null, sharePointHostedExternal);

            if (comments is TopLevelActivity)
            {
                if (hideActivityDelete != null)
                    ViewData["HideActivityDelete"] = (bool)hideActivityDelete;

                if (showAll != null) 
                    ViewData["ShowAll"] = (bool)showAll;

                return View("Comments", comments);
            }
            throw new HttpException(404, "Resource Not Found");
        }
        
       /// <summary>
       /// Follower stats are kept in static, process-wide caches with absolute expiry, shared by
       /// all requests and users. Stats a viewer sees for their own account are kept apart from
       /// everyone else's, because GetAccountFollowerStats is told whether the viewer is the owner.
       /// </summary>
       static Cache<Guid, FollowerStats> _statsCache = new Cache<Guid, FollowerStats>(CacheMode.Absolute);
       static Cache<Guid, FollowerStats> _ownStatsCache = new Cache<Guid, FollowerStats>(CacheMode.Absolute);

        /// <summary>
        /// Shows follower statistics for an account, page or list: the cache is read first, and on
        /// a miss the stats are computed and cached for 5 minutes. A miss is signalled by
        /// KeyNotFoundException from the cache indexer, which drives the compute path. For a stream
        /// of any other type the stats stay null and the result is empty.
        /// </summary>
        public ActionResult FollowerStats(Guid feedId)
        {
            IFeed feed;
            AccessLevel streamAccess;

            Utility.ResolveFeed(feedId,out feed,out streamAccess);

            var stream = Backend.Current.Feeds.GetStreamByFeed(feed);

            FollowerStats followerStats = null;
            // The cache is chosen per request by whether the viewer owns the feed.
            var statsCache = PulseContext.Current.SecurityContext.Is(feed) ? _ownStatsCache : _statsCache;
            try
            {
                followerStats = statsCache[feedId];
                if (stream is Account)
                {
                    ViewData["Account"] = stream;
                }
                else if (stream is PageSummary)
                    ViewData["Page"] = stream;
                else if (stream is ListSummary)
                    ViewData["List"] = stream;
            }
            catch (KeyNotFoundException)
            {
                if (stream is Account)
                {
                    ViewData["Account"] = stream;
                    // Account stats go into the cache chosen above with a 5-minute lifetime, so an
                    // entry is reused until it expires even if followers change in the meantime.
                    followerStats = Backend.Current.Accounts.GetAccountFollowerStats(((Account)stream).Id, PulseContext.Current.SecurityContext.Is(feed));
                    statsCache.Set(feedId, followerStats, TimeSpan.FromMinutes(5));
                }
                else if (stream is PageSummary)
                {
                    ViewData["Page"] = stream;
                    followerStats = Backend.Current.Feeds.GetPageFollowerStats(((PageSummary)stream).Id);
                    _statsCache.Set(feedId, followerStats, TimeSpan.FromMinutes(5));
                }
                else if (stream is ListSummary)
                {
                    ViewData["List"] = stream;
                    followerStats = Backend.Current.Feeds.GetListFollowerStats(((ListSummary)stream).Id);
                    _statsCache.Set(feedId, followerStats, TimeSpan.FromMinutes(5));
                }
            }

            if (followerStats != null)
            {
                ViewData["StreamId"] = feedId;
                return View("FollowerStats", followerStats);
            }

            return null;
        }

        
        /// <summary>
        /// Child action listing the lists that follow a phrase; a null or blank phrase renders
        /// nothing.
        /// </summary>
        [ChildActionOnly]
        public ActionResult ListMembershipForPhrase(string phrase)
        {
            if (!string.IsNullOrWhiteSpace(phrase))
            {
                ViewData["Phrase"] = phrase;
                var lists = Backend.Current.Feeds.ListListFollowersForPhrase(phrase);
                return View("ListMembership", lists);
            }
            return null;
        }

        /// <summary>
        /// Shows which lists include an account or page, along with the list tree for editing.
        /// FeedId is set to the stream's primary feed filter id, not to its feed id. A stream of
        /// any other type leaves lists null and returns an empty result.
        /// </summary>
        public ActionResult ListMembership(Guid streamId)
        {
            IFeed stream;
            AccessLevel streamAccess;
            Utility.ResolveFeed(streamId, out stream, out streamAccess);
            var activityStream = Backend.Current.Feeds.GetStreamByFeed(stream);

            List<ListSummary> lists = null;
            // Editing needs both public-content rights and access at Publish or any level sorting
            // below it.
            ViewData["CanEditMembership"] = PulseContext.Current.SecurityContext.CanViewPublicContent && streamAccess <= AccessLevel.Publish;
            
            if (activityStream is Account)
            {
                var primaryFilter = Backend.Current.Feeds.GetPrimaryAccountFeedFilter((Account)activityStream);
                ViewData["FeedId"] = primaryFilter.FeedFilterId;
                lists = Backend.Current.Feeds.ListListFollowersForAccount((Account)activityStream);
                ViewData["ListTrees"] = Backend.Current.Feeds.GetTreeNodes((Account)activityStream);
            }
            else if (activityStream is PageSummary)
            {
                var primaryFilter = Backend.Current.Feeds.GetPrimaryPageFeedFilter((PageSummary)activityStream);
                ViewData["FeedId"] = primaryFilter.FeedFilterId;
                lists = Backend.Current.Feeds.ListListFollowersForPage(((PageSummary)activityStream).Id);
                ViewData["ListTrees"] = Backend.Current.Feeds.GetTreeNodes((PageSummary)activityStream);
            
            }

            if (lists != null)
            {
                ViewData["StreamId"] = streamId;

                return View("ListMembership", lists);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Child-action twin of ListMembership that renders the chromeless template and sets no
        /// CanEditMembership flag.
        /// </summary>
        [ChildActionOnly]
        public ActionResult ChromelessListMembership(Guid streamId)
        {
            IFeed stream;
            AccessLevel streamAccess;
            Utility.ResolveFeed(streamId, out stream, out streamAccess);
            var activityStream = Backend.Current.Feeds.GetStreamByFeed(stream);

            List<ListSummary> lists = null;
            if (activityStream is Account)
            {
                var primaryFilter = Backend.Current.Feeds.GetPrimaryAccountFeedFilter((Account)activityStream);
                ViewData["FeedId"] = primaryFilter.FeedFilterId;
                lists = Backend.Current.Feeds.ListListFollowersForAccount((Account)activityStream);
                ViewData["ListTrees"] = Backend.Current.Feeds.GetTreeNodes((Account)activityStream);
               
            }
            else if (activityStream is PageSummary)
            {
                var primaryFilter = Backend.Current.Feeds.GetPrimaryPageFeedFilter((PageSummary)activityStream);
                ViewData["FeedId"] = primaryFilter.FeedFilterId;
                lists = Backend.Current.Feeds.ListListFollowersForPage(((PageSummary)activityStream).Id);
                ViewData["ListTrees"] = Backend.Current.Feeds.GetTreeNodes((PageSummary)activityStream);
            }

            if (lists != null)
            {
                ViewData["StreamId"] = streamId;

                return View("ChromelessListMembership", lists);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Renders the like link of a top-level activity; prefix reaches the view only when
        /// supplied.
        /// </summary>
        public ActionResult LikeLink(Guid activityId, string prefix)
        {
            //watch out for nested actions
            Activity link;
            IFeed activityStream;
            AccessLevel activityStreamAccess;
            bool sharePointHostedExternal = !ControllerContext.IsChildAction;

            // hook into sharepoint one-time authentication check.
            Utility.ResolveActivity(activityId, out link, out activityStream, out activityStreamAccess, null, null, sharePointHostedExternal);

            if (link is TopLevelActivity)
            {
                if (prefix != null)
                    ViewData["prefix"] = prefix;

                return View("LikeLink", link);
            }
            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Child action for the comment link; it resolves the activity without the extra argument
        /// that the other link actions pass.
        /// </summary>
        [ChildActionOnly]
        public ActionResult CommentLink(Guid activityId)
        {
            Activity link;
            IFeed activityStream;
            AccessLevel activityStreamAccess;
            Utility.ResolveActivity(activityId, out link, out activityStream, out activityStreamAccess);

            if (link is TopLevelActivity)
            {
                return View("CommentLink", link);
            }
            throw new HttpException(404, "Resource Not Found");
        }
        
        /// <summary>
        /// Direct entry point for the subscribe control; the three child actions below take a
        /// stream object and reduce it to its FeedId.
        /// </summary>
        public ActionResult StreamSubscription(Guid feedId)
        {
            return feedSubscription(feedId);
        }

        [ChildActionOnly]
        public ActionResult AccountFeedSubscription(Account stream)
        {
            return feedSubscription(stream.FeedId);
        }

        [ChildActionOnly]
        public ActionResult PageFeedSubscription(PageSummary stream)
        {
            return feedSubscription(stream.FeedId);
        }

        [ChildActionOnly]
        public ActionResult ListSubscription(ListSummary list)
        {
            return feedSubscription(list.FeedId);
        }

        /// <summary>
        /// Renders the subscribe button for a feed. Nothing is rendered for viewers without
        /// public-content rights or for the viewer's own feed. IsSubscribed is true when any of the
        /// viewer's subscriptions has this FeedId, and IsGroup marks group feeds.
        /// </summary>
        private ActionResult feedSubscription(Guid feedId)
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent || feedId == PulseContext.Current.SecurityContext.Account.FeedId)
                return null;

            IFeed feed;
            AccessLevel streamAccess;
            Utility.ResolveFeed(feedId, out feed, out streamAccess);

            var mySubscriptions = Backend.Current.Feeds.ListMySubscriptions();

            ViewData["IsSubscribed"] = mySubscriptions.Count > 0 && mySubscriptions.Any(x => x.FeedId == feed.FeedId);
            ViewData["IsGroup"] = feed.EntityTypeId == Pulse.Data.DatabaseConstants.EntityTypes.Group;
            return View("FeedSubscription", feed);
        }

        /// <summary>
        /// Subscribe control for a search phrase; a null or blank phrase renders nothing.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult PhraseSubscription(string phrase)
        {
            if (!string.IsNullOrWhiteSpace(phrase))
            {
                ViewData["IsSubscribed"] = Backend.Current.Feeds.HasSearchSubscription(phrase);
                ViewData["Phrase"] = phrase;
                return View("PhraseSubscription");
            }
            return null;
        }

        /// <summary>
        /// Child action listing who follows an account, page or list. Accounts and pages show both
        /// the people and the lists that follow them, while a list shows only people. Any other
        /// stream type gives 404.
        /// </summary>
        [ChildActionOnly]
        public ActionResult Followers(Guid feedId)
        {
            var feed = Backend.Current.Feeds.GetFeed(feedId);

            var stream = Backend.Current.Feeds.GetStreamByFeed(feed);

            if (stream is Account)
            {
                ViewData["Account"] = stream;
                ViewData["Name"] = ((Account)stream).DisplayName;
                ViewData["People"] = Backend.Current.Feeds.ListUserFollowersForAccount((Account)stream);
                ViewData["Lists"] = Backend.Current.Feeds.ListListFollowersForAccount((Account)stream);
            }
            else if (stream is PageSummary)
            {
                ViewData["Page"] = stream;
                ViewData["Name"] = ((PageSummary)stream).Name;
                ViewData["People"] = Backend.Current.Feeds.ListUserFollowersForPage((PageSummary)stream);
                ViewData["Lists"] = Backend.Current.Feeds.ListListFollowersForPage((PageSummary)stream);
            }
            else if (stream is ListSummary)
            {
                ViewData["List"] = stream;
                ViewData["Name"] = ((ListSummary)stream).Name;
                ViewData["People"] = Backend.Current.Feeds.ListUserFollowersForList((ListSummary)stream);
            }
            else
                throw new HttpException(404, "Resource Not Found");
            
            return View("Followers");
        }

        /// <summary>
        /// Child action listing what a user or system account follows, or what a tag list contains.
        /// For accounts, the second ListPageFollowingForAccount argument tells whether the viewer
        /// is that account; the Systems entry repeats the call with an extra true.
        /// </summary>
        [ChildActionOnly]
        public ActionResult Following(Guid streamId)
        {
            var feed = Backend.Current.Feeds.GetFeed(streamId);

            if (feed.EntityTypeId == Pulse.Data.DatabaseConstants.EntityTypes.User ||
                feed.EntityTypeId == Pulse.Data.DatabaseConstants.EntityTypes.System)
            {
                var account = (Account)Backend.Current.Feeds.GetStreamByFeed(feed);
                ViewData["Account"] = account;

                ViewData["Name"] = account.DisplayName;

                ViewData["Pages"] = Backend.Current.Feeds.ListPageFollowingForAccount(account.Id, PulseContext.Current.SecurityContext.Account.Id == account.Id);
                ViewData["Lists"] = Backend.Current.Feeds.ListListFollowingForAccount(account.Id);
                ViewData["People"] = Backend.Current.Feeds.ListUserFollowingForAccount(account.Id);
                ViewData["Systems"] = Backend.Current.Feeds.ListPageFollowingForAccount(account.Id,
                                                                                        PulseContext.Current.SecurityContext
                                                                                                   .Account.Id ==
                                                                                        account.Id, true);
                ViewData["Searches"] = Backend.Current.Feeds.ListSearchSubscriptions(account.Id);
            }
            else if (feed.EntityTypeId == Pulse.Data.DatabaseConstants.EntityTypes.Tag)
            {
                // For a tag, the list's member feeds are resolved to streams and split by type,
                // and its saved searches are wrapped as SearchSubscription objects with Guid.Empty
                // as id.
                var tag = (ListSummary)Backend.Current.Feeds.GetStreamByFeed(feed);

                var list = Backend.Current.Feeds.GetList(tag.Id);
                var streams = list.Feeds.Select(x => Backend.Current.Feeds.GetStreamByFeed(x.FeedId)).ToList();

                ViewData["List"] = list;
                ViewData["Name"] = list.Name;
                ViewData["Pages"] = streams.OfType<PageSummary>();
                ViewData["People"] = streams.OfType<UserAccount>();
                ViewData["Systems"] = streams.OfType<PageSummary>();
                ViewData["Searches"] = list.Searches.Select(s => new SearchSubscription(Guid.Empty, s)).ToList();
            }
            else
                throw new HttpException(404, "Resource Not Found");

            return View("Following");
        }

        /// <summary>
        /// Lists the lists an activity belongs to, looked up by the activity id after the activity
        /// itself has been resolved.
        /// </summary>
        public ActionResult ActivityListMembership(Guid activityId)
        {
            Activity activity;
            IFeed activityStream;

            AccessLevel activityAccess;

            Utility.ResolveActivity(activityId, out activity, out activityStream, out activityAccess);

            var lists = Backend.Current.Feeds.GetListListsByActivityId(activityId);

            return View("ActivityListMembership", lists);
        }

        /// <summary>
        /// Hover card for an account, page or list. Anonymous users, and viewers hovering over
        /// their own feed, get nothing. CanView starts true, and the onForbidden callback sets it
        /// to false when ResolveFeed reports the feed as forbidden, so the view learns of the
        /// denial.
        /// </summary>
        public ActionResult StreamTooltip(Guid streamId, Guid uniqueId)
        {
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                return null;
            }

            ViewData["CanView"] = true;

            IFeed feed;
            AccessLevel feedPermissions;
            Utility.ResolveFeed(streamId, out feed, out feedPermissions,
                                onForbidden: () => { ViewData["CanView"] = false; });

            if (PulseContext.Current.SecurityContext.Is(feed))
            {
                return null;
            }

            ViewData["uniqueId"] = uniqueId;
            var stream = Backend.Current.Feeds.GetStreamByFeed(feed);
            if (stream is Account || stream is PageSummary)
            {
                if (stream is UserAccount)
                {
                    // IsCustomer is set only for user accounts and is true when that account
                    // cannot view public content, matching how PeopleSearchResults fills
                    // CustomerIds.
                    ViewData["IsCustomer"] = !Backend.Current.Accounts.CanViewPublicContent((Account)stream);
                }

                var subs = Backend.Current.Feeds.ListMySubscriptions();
                ViewData["IsSubscribed"] = subs.Any(x => x.FeedId == feed.FeedId);
                return View("StreamTooltip", stream);
            }
            else if (stream is ListSummary)
            {
                // For a list, subscription state is checked against the viewer's followed lists
                // instead of ListMySubscriptions.
                var subscriptions = Backend.Current.Feeds.ListListFollowingForAccount(PulseContext.Current.SecurityContext.Account.Id);
                ViewData["IsSubscribed"] = subscriptions.Any(x => x.FeedId == feed.FeedId);
                return View("StreamTooltip", stream);
            }

            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Builds the download link for a file. A LinkedFile uses its own Url, and every other file
        /// gets SiteUrl + "/services/public/streams/{streamId}/files/{fileId}". Only DataFile
        /// instances are checked against CDN settings.
        /// </summary>
        public ActionResult FileLink(Guid fileId, Guid streamId)
        {
            File file = Backend.Current.Files.Get(fileId, false);
            string url = file is LinkedFile
                ? ((LinkedFile)file).Url
                : Backend.Current.Settings.GetSettings().SiteUrl + "/services/public/streams/" + streamId.ToString() + "/files/" + fileId.ToString();

            bool fromCdn = false;
            bool useCdnForDocument = false;

            if (file is DataFile)
            {
                //determine if the file was uploaded to some other CDN than the current one in use

                var fileVersion = Backend.Current.Feeds.GetFileCdnInfo(fileId);
                // If the file's stored version names a CDN whose id, compared as text, is among
                // the configured CDNs, the file is marked as served from a CDN; the Disabled flag
                // plays no part in this match. Otherwise, any enabled CDN configured for documents
                // turns on CDN use without FromCdn. When neither holds, both flags stay false.
                if (fileVersion.CdnId.HasValue && Backend.Current.Settings.GetCdnConfigs().FirstOrDefault(x => x.Id == fileVersion.CdnId.Value.ToString()) != null)
                {
                    useCdnForDocument = true;
                    fromCdn = true;
                }
                else if(Backend.Current.Settings.GetCdnConfigs().FirstOrDefault(x => !x.Disabled && x.ForDocument) != null)
                {
                    useCdnForDocument = true;
                }

            }

            ViewData["UseCdnForDocument"] = useCdnForDocument;
            ViewData["FromCdn"] = fromCdn;


            ViewData["FileUrl"] = url;
            ViewData["FileName"] = file.FileName;
            ViewData["FileId"] = fileId.ToString();
            ViewData["StreamId"] = streamId.ToString();

            return View("FileLink");
        }

        /// <summary>
        /// Renders the player for a video post. Its URLs follow the same public services path
        /// scheme as FileLink, and the processing status comes from version 0 of the video's file.
        /// </summary>
        public ActionResult Video(Guid postedBy, Guid activityId, Guid videoId, Guid streamId, bool loadVideo = false)
        {
            
            var video = Backend.Current.Feeds.GetVideo(videoId, 0L, 0L, null);

            var file = Backend.Current.Feeds.ListFileVersionsByfileId(videoId).Where(x => x.Version == 0).FirstOrDefault();

            string thumbImageUrl = "";
            string videoUrl = Backend.Current.Settings.GetSettings().SiteUrl + "/services/public/streams/" + streamId.ToString() + "/videos/" + videoId.ToString();
            // A thumbnail URL with size 200 is built only when the video has a thumbnail and
            // loadVideo is false. With loadVideo true, the thumbnail stays empty and
            // EnableAutoPlay is set instead.
            if (video.ThumbImageId != null && !loadVideo)
            {
                thumbImageUrl = Backend.Current.Settings.GetSettings().SiteUrl + "/services/public/streams/" + streamId.ToString() + "/images/" + video.ThumbImageId.Value.ToString() + "?size=200";
            }

            ViewData["ProcessingStatus"] = file.FileProcesingStatus;
            // A null status text becomes "" for the view.
            ViewData["ProcessingStatusText"] = file.ProcessingStatusText == null ? "" : file.ProcessingStatusText;
            ViewData["EnableAutoPlay"] = loadVideo;
            ViewData["VideoId"] = videoId.ToString();
            ViewData["ActivityId"] = activityId.ToString();
     

            ViewData["VideoUrl"] = videoUrl;
            ViewData["PostedBy"] = postedBy.ToString();
            
            ViewData["ThumbImageUrl"] = thumbImageUrl;
            ViewData["StreamId"] = streamId.ToString();

            return View("Video");
        }

        /// <summary>
        /// Share dialog; anonymous users get 403.
        /// </summary>
        public ActionResult ShareActivity()
        {
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }

            return View("ShareActivity");
        }

        /// <summary>
        /// Child action that looks up a list by name. ValidateInput(false) admits names containing
        /// markup characters, and a null lookup result renders nothing.
        /// </summary>
        [ValidateInput(false)]
        [ChildActionOnly]
        public ActionResult ListMembershipTag(string listName)
        {
            var lists = Backend.Current.Feeds.GetListSummaryByName(listName);
            
            if (lists != null)
            {
                return View("ListMembershipTag", lists);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Child action showing the lists that GetListSummaryExpertiseByAccount returns for an
        /// account; a null result renders nothing.
        /// </summary>
        [ChildActionOnly]
        public ActionResult KnowsAbout(Guid accountId)
        {
            
            var lists = Backend.Current.Feeds.GetListSummaryExpertiseByAccount(accountId);
            if (lists != null)
            {
                return View("KnowsAbout", lists);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Used for new video embeding
        /// </summary>
        /// <param name="videoUrl">EmbedUrl</param>
        /// <param name="maxWidth">max width</param>
        /// <returns></returns>
        public ActionResult GetOembedUrl(string videoUrl, int maxWidth)
        {
            // A null embed result returns empty content. Otherwise the result's text is
            // HTML-decoded with WebUtility, turning entities such as "&amp;" back into "&", and
            // returned as plain content.
            var result = JsUtility.GetVideoEmbedUrl(videoUrl, maxWidth);

            if (result == null)
            {
                return Content("");
            }
            return Content(WebUtility.HtmlDecode(result.ToString()));
        }
    }
}
