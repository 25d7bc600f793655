/*
 * Serves the stream pages of the web UI. Each action turns a handle, URL, tag, page name, feed id
 * or activity id into a feed through Backend.Current and Utility.ResolveFeed or ResolveActivity,
 * and checks the caller through PulseContext.Current.SecurityContext. It then either redirects to
 * the address ~/streams/{feedId}/activities or fills ViewData and renders a named view. Several
 * actions hand off to others (Index, Activities, Followers, Following, Activity, MyActivity), so
 * ViewData set before the call carries into the view the callee picks. Failures are raised as
 * HttpException with 401, 403 or 404, which HandleError and the error pages turn into responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Nordetra.Security;
using Pulse.Data;
using Pulse.Web.UI.Security;
using Pulse.Web.UI.Utilities;
using System.Security.Cryptography.X509Certificates;
using System.Net.Mail;


namespace Pulse.Web.UI.Controllers
{
    /// <summary>
    /// NoStore with a zero duration, varied by every parameter, keeps responses of all actions out
    /// of the output cache, so per-user ViewData and the access checks run again on every request.
    /// </summary>
    [OutputCache(NoStore = true, Duration=0, VaryByParam="*")]
    [HandleError]
    public class StreamsController : Controller
    {

        /// <summary>
        /// Finds a page by externalKey first and then by url, and redirects to the embed rendering
        /// of that page's feed. If the key is given but matches nothing, the url lookup still runs,
        /// so a stale key with a known url still resolves.
        /// </summary>
        public ActionResult LocatePageEmbed()
        {
            string url = Request["url"];
            string externalKey = Request["externalKey"];

            Page page = null;
            if (!string.IsNullOrWhiteSpace(externalKey))
            {
                // Skipped when externalKey is null, empty or whitespace, leaving page null so the
                // url lookup below decides.
                page = Backend.Current.Feeds.GetPageByExternalKey(externalKey);
            }

            if (page == null)
            {
                // Reached when there is no key or the key found nothing; if the url also finds
                // nothing the request ends with 404.
                page = Backend.Current.Feeds.GetPageByUrl(url);
                if (page == null)
                {
                    throw new HttpException(404, "Resource Not Found");
                }
            }

            // Only the value true, in any letter case, turns on full mode; a missing or different
            // value gives the chromeless rendering.
            bool full = Request["full"] != null && Request["full"].ToLower() == "true";

            // Full mode targets activities with rewriteUrls=true, otherwise chromelessactivities
            // with rewriteUrls=false. Each passed-through value is URL-encoded so characters like
            // & or spaces cannot split the query, and a missing value leaves its parameter empty,
            // for example embedId= with nothing after it.
            string redirectString = string.Format("~/streams/{0}/{1}?mode=embed&rewriteUrls={2}&embedId={3}&url={4}&xdPath={5}&customCss={6}", 
                page.FeedId,   
                full ? "activities" : "chromelessactivities",
                full ? "true" : "false",
                HttpUtility.UrlEncode(Request["embedId"]),
                HttpUtility.UrlEncode(url),
                HttpUtility.UrlEncode(Request["xdPath"]),
                HttpUtility.UrlEncode(Request["customCss"]));

            return new RedirectResult(redirectString);

        }

        /// <summary>
        /// Redirects a handle to its stream's activities page and keeps the incoming query. A
        /// handle starting with tag. in any letter case names a list; any other handle is matched
        /// against linked accounts under the AccountProvider/Name external system.
        /// </summary>
        public ActionResult Locate(string handle)
        {
            string tagPrefix = "tag.";
            if (handle.StartsWith(tagPrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                // Strips the prefix by its length, so tag.Design and TAG.Design both look up the
                // list named Design.
                handle = handle.Substring(tagPrefix.Length);
                ListDetail list = Backend.Current.Feeds.GetListByName(handle);
                if (list != null)
                {
                    // The ? is added only when a query exists; QueryString's ToString gives the
                    // encoded name=value pairs, so tag.x?foo=1 redirects to
                    // ~/streams/{feedId}/activities?foo=1 and a bare tag.x gets no trailing ?.
                    return Redirect(string.Format("~/streams/{0}/activities{1}{2}", list.FeedId, Request.QueryString.Count > 0 ? "?" : string.Empty, Request.QueryString));
                }

                // Only the exact lowercase value true allows a missing list to be created; any
                // other value falls through to 404.
                if (Request["autoCreate"] == "true")
                {
                    var newList = Backend.Current.Feeds.CreateOrGetList(handle);
                    return Redirect(string.Format("~/streams/{0}/activities{1}{2}", newList.FeedId, Request.QueryString.Count > 0 ? "?" : string.Empty, Request.QueryString));
                }

                throw new HttpException(404, "Resource Not Found");
            }

            // AuthenticationProviders.Any is passed as the provider filter, so the match is on the
            // external name alone.
            Account linkedAccount = Backend.Current.Accounts.GetLinkedAccount(
                "AccountProvider/Name", 
                handle, 
                DatabaseConstants.AuthenticationProviders.Any);

            if (linkedAccount != null)
            {
                return Redirect(string.Format("~/streams/{0}/activities{1}{2}", linkedAccount.FeedId, Request.QueryString.Count > 0 ? "?" : string.Empty, Request.QueryString));
            }

            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Two-segment routes are joined with a backslash, so prefix CORP and handle jdoe are
        /// looked up as CORP\jdoe. A second segment of exactly embed means the prefix alone is the
        /// handle and the embed view is wanted.
        /// </summary>
        public ActionResult LocateWithPrefix(string prefix, string handle)
        {
            if (handle == "embed")
                return LocateEmbed(prefix);

            return Locate(prefix + "\\" + handle);
        }

        /// <summary>
        /// Same backslash joining as LocateWithPrefix, but always ends in the embed view.
        /// </summary>
        public ActionResult LocateEmbedWithPrefix(string prefix, string handle)
        {
            return LocateEmbed(prefix + "\\" + handle);
        }

        /// <summary>
        /// Follows the same tag and account rules as Locate, but renders ChromelessActivitiesEmbed
        /// in place and passes the target feed id in ViewData PostToStreamId instead of
        /// redirecting.
        /// </summary>
        public ActionResult LocateEmbed(string handle)
        {
            string tagPrefix = "tag.";
            if (handle.StartsWith(tagPrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                handle = handle.Substring(tagPrefix.Length);
                ListDetail list = Backend.Current.Feeds.GetListByName(handle);
                if (list != null)
                {
                    ViewData["PostToStreamId"] = list.FeedId;
                    return View("ChromelessActivitiesEmbed");
                }

                if (Request["autoCreate"] == "true")
                {
                    var newList = Backend.Current.Feeds.CreateOrGetList(handle);
                    ViewData["PostToStreamId"] = newList.FeedId;
                    return View("ChromelessActivitiesEmbed");
                }

                throw new HttpException(404, "Resource Not Found");
            }
            Account linkedAccount = Backend.Current.Accounts.GetLinkedAccount(
                "AccountProvider/Name",
                handle,
                DatabaseConstants.AuthenticationProviders.Any);

            if (linkedAccount != null)
            {
                // For accounts the feed is fetched through GetFeedByStream with Write access
                // rather than taken from linkedAccount.FeedId, as Locate does.
                var feed = Backend.Current.Feeds.GetFeedByStream(linkedAccount, AccessLevel.Write);
                ViewData["PostToStreamId"] = feed.FeedId;
                return View("ChromelessActivitiesEmbed");
            }

            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Takes a list name without the tag. prefix and never creates a missing list; the redirect
        /// uses the feed returned for Write access.
        /// </summary>
        public ActionResult LocateTag(string handle)
        {
            var list = Backend.Current.Feeds.GetListByName(handle);
            if (list != null)
            {
                var feed = Backend.Current.Feeds.GetFeedByStream(list, AccessLevel.Write);
                return Redirect(string.Format("~/streams/{0}/activities{1}{2}", feed.FeedId, Request.QueryString.Count > 0 ? "?" : string.Empty, Request.QueryString));
            }

            throw new HttpException(404, "Resource Not Found");

        }

        /// <summary>
        /// Same pattern as LocateTag for pages looked up by name: unknown names answer 404, found
        /// ones redirect to their feed's activities page with the query kept.
        /// </summary>
        public ActionResult LocatePage(string handle)
        {
            var page = Backend.Current.Feeds.GetPageByName(handle);
            if (page != null)
            {
                var feed = Backend.Current.Feeds.GetFeedByStream(page, AccessLevel.Write);
                return Redirect(string.Format("~/streams/{0}/activities{1}{2}", feed.FeedId, Request.QueryString.Count > 0 ? "?" : string.Empty, Request.QueryString));
            }

            throw new HttpException(404, "Resource Not Found");

        }

        /// <summary>
        /// Request validation is switched off, so input containing markup reaches this action
        /// instead of being rejected by ASP.NET first.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult StatusEntry(Guid streamId, StatusEntryMode mode = StatusEntryMode.Full)
        {
            IFeed liveFeed;
            AccessLevel accessLevel;
            // Fills the live feed and the caller's access level for streamId; the rest of the
            // method relies on both.
            Utility.ResolveFeed(streamId, out liveFeed, out accessLevel);

            ViewData["FileSources"] = Backend.Current.Feeds.ListFileSourcesByFeed(liveFeed);
            // The entry mode shown comes from the access level: levels ordered at or below
            // Contribute give CommentOnly, anything above gives Full.
            ViewData["Mode"] = accessLevel <= AccessLevel.Contribute ? StatusEntryMode.CommentOnly : StatusEntryMode.Full;
            ViewData["Stream"] = Backend.Current.Feeds.GetStreamByFeed(liveFeed);
            ViewData["postToStreamId"] = streamId;
            return View();
        }

        [ValidateInput(false)]
        public ActionResult People()
        {
            // These browse pages need public-content access; other callers get 403 before any data
            // is loaded.
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

            ViewData["DetailView"] = false;

            //Activity detail view will call AjaxRender("People", Model)
            return View("People");
        }

        [ValidateInput(false)]
        public ActionResult Systems()
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

            // CanCreate lets the view decide whether to offer creation, based on the caller's
            // rights as the backend reports them.
            ViewData["CanCreate"] = Backend.Current.Accounts.CanCreateSystems();
            ViewData["DetailView"] = false;

            //Activity detail view will call AjaxRender("Systems", Model)
            return View("Systems");
        }

        [ValidateInput(false)]
        public ActionResult Groups()
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }
            // The total is computed here with a null first argument and an empty string, and
            // handed to the view as RowsTotal.
            ViewData["RowsTotal"] = Backend.Current.Feeds.GetTotalBrowsablePageCount(null, "");
            ViewData["CanCreate"] = Backend.Current.Feeds.CanCreatePages();
            ViewData["DetailView"] = false;

            //Activity detail view will call AjaxRender("Groups", Model)
            return View("Groups");
        }

        [ValidateInput(false)]
        public ActionResult Tags()
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

            // Tags are browsed through the Lists view, with CanCreate taken from the list-creation
            // check.
            ViewData["CanCreate"] = Backend.Current.Feeds.CanCreateLists();

            return View("Lists");
        }

        /// <summary>
        /// Returns the start address as the response body with a text/html content type instead of
        /// issuing a redirect. A missing or anonymous security context gets 401.
        /// </summary>
        public ActionResult Start()
        {
            if (PulseContext.Current.SecurityContext == null || PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(401, "Unauthorized");
            }

            string startView;
            // Callers with public-content access start on topNews, others on personal, giving for
            // example /streams/{feedId}/activities?view=personal.
            if (PulseContext.Current.SecurityContext.CanViewPublicContent)
                startView = "topNews";
            else
                startView = "personal";

            return new ContentResult
            {
                Content = "/streams/" + PulseContext.Current.SecurityContext.Account.FeedId + "/activities?view=" + startView,
                ContentType = "text/html"
            };
        }

        /// <summary>
        /// Maps a section name, compared without regard to case, to its action. Any other id, null
        /// included, redirects to the 404 page and carries the ajax value along.
        /// </summary>
        public ActionResult Index(string id)
        {
            if (string.Compare(id, "my", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return My();
            }
            else if (string.Compare(id, "groups", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return Groups();
            }
            else if (string.Compare(id, "tags", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return Tags();
            }
            else if (string.Compare(id, "people", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return People();
            }
            else if (string.Compare(id, "systems", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return Systems();
            }
            else
            {
                return Redirect("~/E/404?ajax=" + Request["ajax"]);
            }
        }

        public ActionResult About()
        {
            return View();
        }

        /// <summary>
        /// Takes the request and ViewData as arguments rather than using the controller's own, so
        /// it can run for any controller. It does nothing unless the path ends in /activities or
        /// /my; on other paths View, Filter and Views are left as they were.
        /// </summary>
        public static void InitViewsAndFilters(HttpRequestBase Request, IDictionary<string, object> ViewData)
        {
            if (!Request.Url.AbsolutePath.EndsWith("/activities", StringComparison.InvariantCultureIgnoreCase) &&
                !Request.Url.AbsolutePath.EndsWith("/my", StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            //defaults
            ViewData["View"] = ActivityView.Personal;
            // Defaults are written first so the view always finds View and Filter, even when the
            // query names neither.
            ViewData["Filter"] = ActivityFilter.None;

            //by name
            ActivityFilter filter;
            // Parsing ignores case and also accepts numeric strings; null or unknown names leave
            // the default None.
            if (Enum.TryParse<ActivityFilter>(Request["filter"], true, out filter))
            {
                ViewData["Filter"] = filter;
            }

            //by name
            ActivityView viewType;
            // A view given by name wins; only when it is not an ActivityView name is it tried as
            // the id of a saved view.
            if (Enum.TryParse<ActivityView>(Request["view"], true, out viewType))
            {
                ViewData["View"] = viewType;
            }
            //by id
            else
            {
                Guid viewId;
                // A failed parse leaves viewId as Guid.Empty, which the next check treats as no
                // saved view.
                Guid.TryParse(Request["view"], out viewId);

                // The saved view is loaded only when it belongs to the current account, so an id
                // alone does not select another account's view.
                if (!Guid.Empty.Equals(viewId) && Backend.Current.Feeds.AccountHasFeedView(PulseContext.Current.SecurityContext.Account.Id, viewId))
                {
                    var feedView = Backend.Current.Feeds.GetFeedView(viewId);
                    if (feedView != null)
                    {
                        ViewData["ViewId"] = viewId;
                        // A saved view whose name equals an ActivityView member, ignoring case,
                        // also sets View to that member; otherwise View stays Personal and only
                        // ViewId marks the saved view.
                        foreach (var item in Enum.GetValues(typeof(ActivityView)))
                        {
                            if (feedView.Name.ToString().Equals(item.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                ViewData["View"] = item;
                                break;
                            }
                        }
                    }
                }
            }

            // The list of views is loaded on every path that passed the path check, whatever view
            // was chosen.
            ViewData["Views"] = Backend.Current.Feeds.ListFeedViews();
        }

        /// <summary>
        /// Sets the post target and suggestions, then lets InitViewsAndFilters read view and filter
        /// from the query; which view renders depends on that result and on public-content access.
        /// </summary>
        public ActionResult My()
        {
            //Secured by ReadGuard
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }

            // PostToStreamId points at the caller's own feed, so posts made from this page go
            // there.
            ViewData["PostToStreamId"] = PulseContext.Current.FeedContext.MyFeed.FeedId;
            ViewData["Suggestions"] = Backend.Current.Accounts.ListAccountSuggestions();

            InitViewsAndFilters(Request, ViewData);

            // A PublicTimeline view is redirected to the activities address built from the current
            // account, with the query kept.
            if (ActivityView.PublicTimeline.Equals(ViewData["View"]))
            {
                return Redirect(string.Format("~/streams/{0}/activities{1}{2}", PulseContext.Current.SecurityContext.Account.Id, Request.QueryString.Count > 0 ? "?" : string.Empty, Request.QueryString));
            }

            // Callers without public-content access get MyExternal together with the pages they
            // have been granted.
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                ViewData["PagesWithPermission"] = Backend.Current.Feeds.ListPagesWithPermission();
                return View("MyExternal");
            }
            else
            {
                return View("My");
            }
        }

        /// <summary>
        /// Fills the same ViewData as My but fixes View to Mentions and adds invites, rendering the
        /// My view without calling InitViewsAndFilters.
        /// </summary>
        public ActionResult Mentions()
        {
            //Secured by ReadGuard
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }

            ViewData["PostToStreamId"] = PulseContext.Current.FeedContext.MyFeed.FeedId;
            ViewData["Suggestions"] = Backend.Current.Accounts.ListAccountSuggestions();
            ViewData["Invites"] = Backend.Current.Feeds.ListInvites();

            ViewData["View"] = ActivityView.Mentions;
            ViewData["Views"] = Backend.Current.Feeds.ListFeedViews();

            return View("My");
        }

        /// <summary>
        /// Like Mentions but with View fixed to TopNews; callers without public-content access also
        /// receive the pages they have been granted, yet still get the My view.
        /// </summary>
        public ActionResult TopNews()
        {
            //Secured by ReadGuard
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }

            ViewData["PostToStreamId"] = PulseContext.Current.FeedContext.MyFeed.FeedId;
            ViewData["Suggestions"] = Backend.Current.Accounts.ListAccountSuggestions();
            ViewData["Invites"] = Backend.Current.Feeds.ListInvites();

            ViewData["View"] = ActivityView.TopNews;
            ViewData["Views"] = Backend.Current.Feeds.ListFeedViews();
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                ViewData["PagesWithPermission"] = Backend.Current.Feeds.ListPagesWithPermission();
            }

            return View("My"); 
        }

        public ActionResult MyRss()
        {
            //Secured by ReadGuard
            return View("MyRss");
        }

        public ActionResult MyFollowers()
        {
            //Secured by ReadGuard
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }
            return View("MyFollowers");
        }

        /// <summary>
        /// Lists followers of a feed. The caller's own feed goes to MyFollowers; for others the
        /// stream behind the feed decides between account, page and list views.
        /// </summary>
        public ActionResult Followers(Guid id)
        {
            IFeed feed;
            AccessLevel feedAccess;
            Utility.ResolveFeed(id, out feed, out feedAccess);

            // IsGroup and Feed are set before the branch, so they reach whichever view renders,
            // MyFollowers included.
            ViewData["IsGroup"] = feed.EntityTypeId == DatabaseConstants.EntityTypes.Group;
            ViewData["Feed"] = feed;

            // Is(feed) compares the caller against the resolved feed; when true the caller's own
            // followers page is used instead of the stream-specific one.
            if (PulseContext.Current.SecurityContext.Is(feed))
            {
                return MyFollowers();
            }
            else
            {
                IHasFeed stream = Backend.Current.Feeds.GetStreamByFeed(feed);

                if (stream is Account)
                {
                    //Secured by ReadGuard
                    if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
                    {
                        throw new HttpException(403, "Forbidden");
                    }
                    Account acct = (Account)stream;
                    // A user account that itself lacks public-content access answers 404, the same
                    // response as a feed that does not exist.
                    if (acct is UserAccount && !Backend.Current.Accounts.CanViewPublicContent(acct))
                    {
                        throw new HttpException(404, "Resource Not Found");
                    }
                    if (acct is SystemAccount)
                    {
                        // CanEdit is set only for system accounts; for user accounts the view
                        // finds it unset.
                        ViewData["CanEdit"] = (feedAccess == AccessLevel.Administer);
                    }
                    ViewData["Name"] = acct.DisplayName;
                    ViewData["Account"] = acct;
                    ViewData["StreamId"] = id;
                    return View("AccountFollowers");
                }
                else if (stream is PageSummary)
                {
                    //Secured by ReadGuard
                    PageSummary page = (PageSummary)stream;
                    // The entity type is looked up from the feed so the group view can show what
                    // kind of page this is.
                    EntityType entityType = Backend.Current.Feeds.GetEntityType(feed.EntityTypeId);
                    bool isGroupFeed = feed.EntityTypeId == DatabaseConstants.EntityTypes.Group;

                    ViewData["EntityType"] = entityType;
                    ViewData["IsGroup"] = isGroupFeed;
                    ViewData["Name"] = page.Name;
                    ViewData["Page"] = page;
                    ViewData["StreamId"] = id;
                    ViewData["CanEdit"] = (feedAccess == AccessLevel.Administer);
                    ViewData["IsFollowing"] = Backend.Current.Feeds.IsFollowing(page);
                    return View("GroupFollowers");
                }
                else if (stream is ListSummary)
                {
                    ListSummary list = (ListSummary)stream;

                    ViewData["Name"] = list.Name;
                    ViewData["List"] = list;
                    ViewData["StreamId"] = id;
                    ViewData["CanEdit"] = (feedAccess == AccessLevel.Administer);
                    return View("ListFollowers");
                }
            }
            // Reached only when the stream is none of the three handled types.
            throw new HttpException(404, "Resource Not Found");
        }

        public ActionResult MyFollowing()
        {
            //Secured by ReadGuard
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }
            return View("MyFollowing");
        }

        /// <summary>
        /// Same layout and checks as Followers for the account and list branches; page streams are
        /// not handled here and throw NotSupportedException.
        /// </summary>
        public ActionResult Following(Guid id)
        {
            IFeed feed;
            AccessLevel feedAccess;
            Utility.ResolveFeed(id, out feed, out feedAccess);

            if (PulseContext.Current.SecurityContext.Is(feed))
            {
                return MyFollowing();
            }
            else
            {
                IHasFeed stream = Backend.Current.Feeds.GetStreamByFeed(feed);
                if (stream is Account)
                {
                    //Secured by ReadGuard
                    if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
                    {
                        throw new HttpException(403, "Forbidden");
                    }
                    Account acct = (Account)stream;
                    // A user account without public-content access answers 404, as in Followers.
                    if (acct is UserAccount && !Backend.Current.Accounts.CanViewPublicContent(acct))
                    {
                        throw new HttpException(404, "Resource Not Found");
                    }
                    if (acct is SystemAccount)
                    {
                        ViewData["CanEdit"] = (feedAccess == AccessLevel.Administer);
                    }
                    ViewData["Name"] = acct.DisplayName;
                    ViewData["Account"] = acct;
                    ViewData["StreamId"] = id;
                    return View("AccountFollowing");
                }
                else if (stream is PageSummary)
                {
                    throw new NotSupportedException();
                }
                else if (stream is ListSummary)
                {
                    ListSummary list = (ListSummary)stream;

                    ViewData["Name"] = list.Name;
                    ViewData["List"] = list;
                    ViewData["StreamId"] = id;
                    ViewData["CanEdit"] = (feedAccess == AccessLevel.Administer);
                    return View("ListFollowing");
                }
            }
            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Shows activity from local midnight seven days back, converted to UTC, up to now. At
        /// 15:00 local on a Friday, the window starts at 00:00 local on the previous Friday.
        /// </summary>
        public ActionResult Timeline()
        {
            //Secured by ReadGuard
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

            ViewData["DetailView"] = false;

            return View("Timeline", Backend.Current.Activities.GetTimeline(DateTime.Now.Date.AddDays(-7).ToUniversalTime(), DateTime.UtcNow));
        }

        /// <summary>
        /// Renders the timeline for a named range. Callers without public-content access are
        /// redirected to the 403 page here rather than getting an exception.
        /// </summary>
        public ActionResult TimelineFragment(string dateRange)
        {
            //Secured by ReadGuard
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                return Redirect("~/E/E403");
            }

            DateTime start;
            DateTime end;

            // Unknown or missing ranges fall back to the last week. Each start is local midnight
            // some days back, so today starts at yesterday's midnight: at 10:00 local it covers 34
            // hours. lastYear counts 365 days whether or not a leap day is in between.
            switch (dateRange)
            {
                case "today":
                    start = DateTime.Now.Date.AddDays(-1).ToUniversalTime();
                    end = DateTime.UtcNow;
                    break;
                case "lastWeek":
                    start = DateTime.Now.Date.AddDays(-7).ToUniversalTime();
                    end = DateTime.UtcNow;
                    break;
                case "lastMonth":
                    start = DateTime.Now.Date.AddDays(-30).ToUniversalTime();
                    end = DateTime.UtcNow;
                    break;
                case "lastYear":
                    start = DateTime.Now.Date.AddDays(-365).ToUniversalTime();
                    end = DateTime.UtcNow;
                    break;
                default:
                    start = DateTime.Now.Date.AddDays(-7).ToUniversalTime();
                    end = DateTime.UtcNow;
                    break;
            }

            return View("TimelineFragment", Backend.Current.Activities.GetTimeline(start, end));
        }

        /// <summary>
        /// Hands id to the embed view as PostToStreamId exactly as it arrived in the route.
        /// </summary>
        public ActionResult Embed(string id, Guid? feedId)
        {
            ViewData["PostToStreamId"] = id;

            return View("ChromelessActivitiesEmbed");
        }

        public ActionResult ChromelessActivitiesBlank(Guid id, Guid? feedId)
        {
            return View("ChromelessActivitiesBlank");
        }

        /// <summary>
        /// Creates or updates a page for the requested URL on behalf of either the account that
        /// signed the request or, with no signer, a parent system account named by parentId. The
        /// DynamicPageEmbed view is rendered in every case, even when neither path created
        /// anything.
        /// </summary>
        public ActionResult DynamicPageEmbed()
        {
            if (PulseContext.Current != null && PulseContext.Current.SecurityContext != null && PulseContext.Current.SecurityContext.RequestSigner != null)
            {
                createOrUpdatePage(PulseContext.Current.SecurityContext.RequestSigner);
            }
            else if (!string.IsNullOrWhiteSpace(Request["parentId"]))
            {
                // Guid.Parse throws FormatException when parentId is not a GUID; a GUID with no
                // matching account gives null and nothing is created.
                Account parentAccount = Backend.Current.Accounts.GetAccountByFeed(Guid.Parse(Request["parentId"]));
                //Only seeding/folder-management apps can create pages w/o being authenticated.
                //In the case of seeding, only seed pages can be created.  In the case of folder
                //management, the folder page must already exist before unauthenticated content 
                //can be created, and only in that folder page.
                if (parentAccount != null &&
                    parentAccount is SystemAccount &&
                    !(parentAccount as SystemAccount).RequireSigning)
                {
                    createOrUpdatePage(parentAccount);
                }
            }

            return View("DynamicPageEmbed");
        }

        /// <summary>
        /// Renders the bare activity list for a feed id. The caller's own feed with view=personal
        /// returns early without loading the stream behind it.
        /// </summary>
        public ActionResult ChromelessActivities(string id)
        {
            IFeed feed;
            AccessLevel accessLevel;
            Utility.ResolveFeed(id, out feed, out accessLevel);

            // An anonymous caller whose resolved feed is their own MyFeed is refused.
            if (PulseContext.Current.SecurityContext.IsAnonymous && feed.FeedId == PulseContext.Current.FeedContext.MyFeed.FeedId)
            {
                //Secured by ReadGuard
                throw new HttpException(403, "Forbidden");
            }

            ActivityFilter filter;
            // Unknown or missing filter names fall back to None, matching the default used by
            // InitViewsAndFilters.
            if (!Enum.TryParse<ActivityFilter>(Request["filter"], true, out filter))
            {
                filter = ActivityFilter.None;
            }

            ViewData["Filter"] = filter;

            string view = Request["view"];
            // The comparison ignores case, and a null view never equals personal, so the early
            // return needs the explicit query value.
            if (feed.FeedId == PulseContext.Current.FeedContext.MyFeed.FeedId && string.Compare(view, "personal", true) == 0)
            {
                ViewData["PostToStreamId"] = feed.FeedId;
                ViewData["CanView"] = true;

                return View("ChromelessActivities");
            }

            IHasFeed stream;

            ViewData["Feed"] = feed;

            stream = Backend.Current.Feeds.GetStreamByFeed(feed);
            
            // The three as casts are tested in order account, page, list; the first non-null one
            // picks the branch.
            Account acct = stream as Account;
            PageSummary page = stream as PageSummary;
            ListSummary list = stream as ListSummary;


            if (acct != null)
            {
                //Secured by ReadGuard
                ViewData["Badges"] = Backend.Current.Accounts.GetBadgesAwarded(acct);
                ViewData["Account"] = acct;
                ViewData["PostToStreamId"] = feed.FeedId;
                ViewData["CanView"] = true;
                return View("ChromelessActivities");
            }
            else if (page != null)
            {
                ViewData["Page"] = page;
                ViewData["PostToStreamId"] = feed.FeedId;
                ViewData["CanView"] = true;
                return View("ChromelessActivities");
            }
            else if (list != null)
            {
                //Secured by ReadGuard
                if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
                {
                    throw new HttpException(403, "Forbidden");
                }
                ViewData["List"] = list;
                ViewData["PostToStreamId"] = feed.FeedId;
                ViewData["CanView"] = true;
                return View("ChromelessActivities");
            }

            // Reached when the stream is none of the three handled types.
            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Loads one conversation and its direct messages, then records the last message's Sequence
        /// as read before rendering, so opening the page changes the unread state.
        /// </summary>
        public ActionResult Conversation(string id, string conversationId)
        {
            //Secured by ReadGuard
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }
            // new Guid throws FormatException when conversationId is not a GUID.
            Conversation convo = Backend.Current.Feeds.GetConversation(new Guid(conversationId));
            ViewData["Conversation"] = convo;
            ViewData["ConversationId"] = conversationId;

            var messages = Backend.Current.Feeds.ListDirectMessages(convo.Id);
            ViewData["Messages"] = messages;

            // Last() needs at least one message; with an empty list it throws
            // InvalidOperationException before the view renders.
            Backend.Current.Feeds.UpdateLastReadMessage(convo, messages.Last().Sequence);
            return View("Conversation");
        }

        public ActionResult Messages(string id)
        {
            //Secured by ReadGuard
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }
            ViewData["Conversations"] = Backend.Current.Feeds.ListConversations(false);
            return View("Messages");
        }

        /// <summary>
        /// Main stream page. For the caller's own feed it may hand off to My, TopNews, Mentions or
        /// an app view; otherwise it loads the stream behind the feed and renders MyApp, Account,
        /// AccountExternal, System, Group, GroupNoAccess or List according to the stream type and
        /// the access level.
        /// </summary>
        public ActionResult Activities(string id, Guid? feedId)
        {
            IFeed feed;
            AccessLevel accessLevel;
            // A no-op action is handed to ResolveFeed as its not-found handler.
            Action notFound = () => { };

            Utility.ResolveFeed(id, out feed, out accessLevel, notFound);
            // Read-only access is refused here except for group feeds, which get their own Read
            // checks in the page branch below.
            if (accessLevel == AccessLevel.Read && feed.EntityTypeId != DatabaseConstants.EntityTypes.Group)
            {
                throw new HttpException(403, "Forbidden");
            }

            List<FeedViewSummary> views = Backend.Current.Feeds.ListFeedViews();
            // Filled in each branch with whether each saved view includes this stream's primary
            // filter.
            IDictionary<FeedViewSummary, bool> viewMembership = new Dictionary<FeedViewSummary, bool>();

            ActivityFilter filter;
            if (!Enum.TryParse<ActivityFilter>(Request["filter"], true, out filter))
            {
                filter = ActivityFilter.None;
            }
            ViewData["Filter"] = filter;

            ViewData["FeedId"] = feedId;
            ViewData["Views"] = views;
            ViewData["IsGroup"] = false;
            ViewData["Feed"] = feed;

            string view = Request["view"];

            // For the caller's own feed the query decides: appid shows that app, no public-content
            // access goes to My, viewid and the personal and readlater views go to My, topnews and
            // mentions go to their own actions. Any other view falls through to the stream
            // rendering below.
            if (PulseContext.Current.SecurityContext.Is(feed))
            {
                ViewData["PostToStreamId"] = feed.FeedId;

                if (Request["appid"] != null)
                {
                    // new Guid throws FormatException when appid is not a GUID.
                    return View("MyApp", Backend.Current.Access.GetClient(new Guid(Request["appid"])));
                }

                //view might be a FeedView
                if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
                {
                    return My();
                }
                else
                {
                    //views
                    Guid viewId;
                    if (Guid.TryParse(Request["viewid"], out viewId))
                    {
                        // ViewId set here reaches My; InitViewsAndFilters overwrites it only when
                        // the view parameter itself names a saved view of this account.
                        ViewData["ViewId"] = viewId;
                        return My();
                    }
                    else if (string.Compare(view, "personal", true) == 0)
                    {
                        return My();
                    }
                    else if (string.Compare(view, "topnews", true) == 0)
                    {
                        return TopNews();
                    }
                    else if (string.Compare(view, "readlater", true) == 0)
                    {
                        return My();
                    }
                    else if (string.Compare(view, "mentions", true) == 0)
                    {
                        return Mentions();
                    }
                }
            }

            IHasFeed stream;
            try
            {

                // A feed whose stream is missing surfaces as ItemNotFoundException from the data
                // layer and is turned into 404.
                stream = Backend.Current.Feeds.GetStreamByFeed(feed);
            }
            catch (Nordetra.Data.ItemNotFoundException)
            {
                throw new HttpException(404, "Resource Not Found");
            }

            // A stream that is itself a feed is rendered by the owner app of its entity type; an
            // entity type with no owner app throws.
            if (stream is IFeed)
            {
                //load the app and render whatever it is seeded on
                var feedEntityType = Backend.Current.Feeds.GetEntityType((IFeed)stream);
                if (!feedEntityType.OwnerAppId.HasValue)
                {
                    throw new InvalidOperationException("The entity type must have an owner app in order to be rendered");
                }

                ViewData["AppId"] = feedEntityType.OwnerAppId;
                ViewData["PostToStreamId"] = feed.FeedId;

                return View("MyApp", Backend.Current.Access.GetClient(feedEntityType.OwnerAppId.Value));

            }
            else if (stream is Account)
            {
                //Secured by ReadGuard(on frontend)
                IFeedFilter primaryFilter = Backend.Current.Feeds.GetPrimaryAccountFeedFilter((Account)stream);
                // One membership lookup per saved view, so the cost grows with the number of
                // views.
                foreach (var item in views)
                {
                    viewMembership[item] = Backend.Current.Feeds.FeedViewHasFeed(item, primaryFilter);
                }
                ViewData["ViewMembership"] = viewMembership;

                ViewData["StreamId"] = feed.FeedId;
                ViewData["Badges"] = Backend.Current.Accounts.GetBadgesAwarded((Account)stream);
                ViewData["Account"] = (Account)stream;
                ViewData["PostToStreamId"] = feed.FeedId;

                //Do we have notification settings?
                if (ViewData["IsNotificationEnabled"] == null)
                {
                    // Both flags are loaded only when IsNotificationEnabled is absent, so a value
                    // already placed in ViewData is kept along with whatever IsFavorite holds.
                    ViewData["IsNotificationEnabled"] = Backend.Current.Feeds.IsNotificationEnabled((Account)stream);
                    ViewData["IsFavorite"] = Backend.Current.Feeds.IsFavorite((Account)stream);
                }

                // On the caller's own account feed View becomes Timeline, but the non-external
                // branch below writes View again from the query.
                if (feed.FeedId == PulseContext.Current.SecurityContext.Account.FeedId)
                {
                    ViewData["View"] = ActivityView.Timeline;
                }

                //Secured by ReadGuard
                if (stream is UserAccount && !Backend.Current.Accounts.CanViewPublicContent((Account)stream))
                {
                    ViewData["IsCustomer"] = true;
                    ViewData["PagesWithPermission"] = Backend.Current.Feeds.ListPagesWithPermission((Account)stream);
                    return View("AccountExternal");
                }
                else
                {
                    //Secured by ReadGuard
                    ViewData["CanComment"] = PulseContext.Current.SecurityContext.CanViewPublicContent;
                    ViewData["CanView"] = true;

                    if (stream is SystemAccount)
                    {
                        ViewData["CanEdit"] = (accessLevel == AccessLevel.Administer);
                    }

                    //view might be a FeedView
                    var activityView = ActivityView.Personal;
                    if (Request["view"] != null)
                    {
                        Enum.TryParse<ActivityView>(Request["view"], true, out activityView);
                    }
                    ViewData["View"] = activityView;

                    if (stream is UserAccount)
                    {
                        return View("Account");
                    }
                    else
                    {
                        // Non-user accounts list their child streams: a count per child type, and
                        // for each type up to three top children stored under Children_ followed
                        // by the type's id.
                        var children = Backend.Current.Feeds.CountStreamChildren(stream);
                        ViewData["Children"] = children;
                        foreach (var child in children.Keys)
                        {
                            ViewData["Children_" + child.Id] = Backend.Current.Feeds.ListTopChildren(stream, child, 3);
                        }

                        return View("System");
                    }
                }
            }
            else if (stream is PageSummary)
            {
                PageSummary page = (PageSummary)stream;

                // Read-only access to a group needs public-content access and a browsable page,
                // otherwise 403.
                if (accessLevel == AccessLevel.Read && feed.EntityTypeId == DatabaseConstants.EntityTypes.Group)
                {
                    //Secured by ReadGuard
                    if (!PulseContext.Current.SecurityContext.CanViewPublicContent || !page.IsBrowsable)
                    {
                        throw new HttpException(403, "Forbidden");
                    }
                }

                ViewData["Page"] = page;
                ViewData["PostToStreamId"] = feed.FeedId;

                if (feed.EntityTypeId == DatabaseConstants.EntityTypes.Group)
                {
                    // Read-only group callers still get GroupNoAccess unless they are
                    // administrators who also pass the Administer check with system security
                    // overridden.
                    if (accessLevel == AccessLevel.Read &&
                        (!PulseContext.Current.SecurityContext.IsAdministrator || !Backend.Current.Feeds.CanAccess(AccessLevel.Administer, page, overrideSystemSecurity:true)))
                    {
                        return View("GroupNoAccess");
                    }
                }

                IFeedFilter primaryFilter = Backend.Current.Feeds.GetPrimaryPageFeedFilter(page);
                foreach (var item in views)
                {
                    viewMembership[item] = Backend.Current.Feeds.FeedViewHasFeed(item, primaryFilter);
                }
                ViewData["ViewMembership"] = viewMembership;

                // The parent feed is found through the page's Read filter; it is used below only
                // for non-group pages.
                IFeedFilter pageFilter = Backend.Current.Feeds.GetFeedFilterByStream(page, AccessLevel.Read);
                IFeed parentFeed = Backend.Current.Feeds.GetParentFeed(pageFilter.FeedId);
                var feedEntityType = Backend.Current.Feeds.GetEntityType(feed.EntityTypeId);
                var settings = Backend.Current.Settings.GetSettings();
                bool isGroupFeed = feed.EntityTypeId == DatabaseConstants.EntityTypes.Group;

                ViewData["EntityType"] = feedEntityType;
                ViewData["IsGroup"] = isGroupFeed;
                ViewData["IsAutomated"] = feed.EntityTypeId == DatabaseConstants.EntityTypes.Custom;
                if (!isGroupFeed)
                {
                    ViewData["ParentName"] = parentFeed.Name;
                    // For non-group pages the parent stream is cast to Account, so that parent
                    // must be an account.
                    ViewData["ParentStreamId"] = ((Account)Backend.Current.Feeds.GetStreamByFeed(parentFeed)).FeedId;
                }
                ViewData["CanInvite"] = Backend.Current.Feeds.CanInvite(page);
                //Secured by ReadGuard
                ViewData["CanEdit"] = (accessLevel == AccessLevel.Administer);
                // Commenting is allowed at levels ordered at or below Contribute in the enum.
                ViewData["CanComment"] = (accessLevel <= AccessLevel.Contribute);
                ViewData["CanView"] = true;
                ViewData["Settings"] = settings;
                ViewData["IsNotificationEnabled"] = Backend.Current.Feeds.IsNotificationEnabled(page);
                ViewData["IsFavorite"] = Backend.Current.Feeds.IsFavorite(page);
                ViewData["IsFollowing"] = Backend.Current.Feeds.IsFollowing(page);

                // An address is shown only when the settings allow page addresses and the page has
                // one set.
                if (settings.NotificationEmailConfig != null && settings.NotificationEmailConfig.PageCanHaveAddress && !string.IsNullOrWhiteSpace(page.EmailAddress))
                {
                    MailAddress address = null;
                    try
                    {
                        address = settings.NotificationEmailConfig.GetPageAddress(page.EmailAddress);
                    }
                    catch (FormatException) { } //This can occur if page url plugin not configured
                    
                    // Address stays null when GetPageAddress threw FormatException, and then no
                    // EmailAddress is set.
                    if (address != null)
                    {
                        ViewData["EmailAddress"] = address.Address;
                    }
                }

                return View("Group");
            }
            else if (stream is ListSummary)
            {
                ListSummary list = (ListSummary)stream;

                // Lists take their primary filter from the feed, where accounts and pages take it
                // from the stream.
                IFeedFilter primaryFilter = Backend.Current.Feeds.GetPrimaryFeedFilter(feed);
                foreach (var item in views)
                {
                    viewMembership[item] = Backend.Current.Feeds.FeedViewHasFeed(item, primaryFilter);
                }
                ViewData["ViewMembership"] = viewMembership;

                //Secured by ReadGuard 
                if (PulseContext.Current.SecurityContext.CanViewPublicContent)
                {
                    ViewData["Tag"] = list.Name;
                    ViewData["List"] = list;
                    ViewData["PostToStreamId"] = feed.FeedId;

                    //Featured
                    ViewData["FeaturedPeople"] = Backend.Current.Accounts.ListAccountSuggestionsForList(list.Id);
                    ViewData["CanEdit"] = (accessLevel == AccessLevel.Administer);

                    // The returned node gives both the whole tree, for ListTree, and this list's
                    // own place in it.
                    var tree = Backend.Current.Feeds.GetTreeNode(list, true);
                    ViewData["ListTree"] = tree.Tree;
                    ViewData["CurrentTreeNode"] = tree;

                    ViewData["IsNotificationEnabled"] = Backend.Current.Feeds.IsNotificationEnabled(list);
                    ViewData["IsFavorite"] = Backend.Current.Feeds.IsFavorite(list);

                    return View("List");
                }
                else
                {
                    throw new HttpException(403, "Forbidden");
                }
            }

            // Reached when the stream is none of the handled types.
            throw new HttpException(404, "Resource Not Found");
        }

        /// <summary>
        /// Shows one activity from the caller's own feed. Callers who do not own the activity's
        /// feed get 404, the same answer as for a missing activity.
        /// </summary>
        public ActionResult MyActivity(Guid activityId)
        {
            Activity activity;
            IFeed feed;
            AccessLevel accessLevel;
            // Resolves the activity together with its feed and the caller's access level on it.
            Utility.ResolveActivity(activityId, out activity, out feed, out accessLevel, null, null, false);

            //If the user isn't the feed owner, we don't want to let them view this page
            if (!PulseContext.Current.SecurityContext.Is(feed))
            {
                //Stream owner only feature
                throw new HttpException(404, "Resource Not Found");
            }

            ViewData["Feed"] = feed;

            // Questions go to the shared question view, with Feed already in ViewData.
            if (activity is QuestionActivity)
            {
                return getQuestionView((QuestionActivity)activity, accessLevel);
            }

            ViewData["Activity"] = activity;
            ViewData["PostToStreamId"] = PulseContext.Current.SecurityContext.Account.FeedId;

            //Secured by ReadGuard on frontend
            return View("MyActivity");
        }

        /// <summary>
        /// Shows one activity inside the stream named by id, and sends the owner of that stream to
        /// MyActivity. The activity must live in that same feed, otherwise 404, so an activity is
        /// not rendered under another stream's address.
        /// </summary>
        public ActionResult Activity(Guid id, Guid activityId)
        {
            IFeed liveFeed;
            AccessLevel accessLevel;
            Utility.ResolveFeed(id, out liveFeed, out accessLevel);
            if (PulseContext.Current.SecurityContext.Is(liveFeed))
            {
                return MyActivity(activityId);
            }

            Activity activity;
            IFeed feed;
            AccessLevel feedMetaAccessLevel;
            Utility.ResolveActivity(activityId, out activity, out feed, out feedMetaAccessLevel, null, null, false);

            // Compares the feed named in the address with the feed the activity belongs to.
            if (liveFeed.FeedId != feed.FeedId)
            {
                throw new HttpException(404, "Resource Not Found");
            }

            ViewData["Feed"] = feed;

            IHasFeed stream;
            try
            {
                stream = Backend.Current.Feeds.GetStreamByFeed(feed);
            }
            catch (Nordetra.Data.ItemNotFoundException)
            {
                throw new HttpException(404, "Resource Not Found");
            }

            //Secured by ReadGuard on frontend
            ViewData["CanComment"] = (feedMetaAccessLevel <= AccessLevel.Contribute);

            //Secured by ReadGuard on frontend
            if (activity is QuestionActivity)
            {
                // Questions on user feeds use the question view; on other feeds only CanEdit is
                // set and rendering goes on by stream type.
                if (feed.EntityTypeId == DatabaseConstants.EntityTypes.User)
                {
                    return getQuestionView((QuestionActivity)activity, feedMetaAccessLevel);
                }
                else
                {
                    ViewData["CanEdit"] = (feedMetaAccessLevel == AccessLevel.Administer);
                }
            }

            if (stream is Account)
            {
                //Secured by ReadGuard on frontend
                ViewData["Account"] = (Account)stream;
                ViewData["Activity"] = activity;
                ViewData["PostToStreamId"] = feed.FeedId;
                return View("AccountActivity");
            }
            else if (stream is PageSummary)
            {
                //Secured by ReadGuard on frontend
                IFeed parentFeed = Backend.Current.Feeds.GetParentFeed(feed.FeedId);
                var feedEntityType = Backend.Current.Feeds.GetEntityType(feed.EntityTypeId);
                bool isGroupFeed = feed.EntityTypeId == DatabaseConstants.EntityTypes.Group;

                ViewData["EntityType"] = feedEntityType;
                ViewData["IsGroup"] = isGroupFeed;
                // ParentStreamId here is the parent feed's own id, while Activities resolves the
                // parent stream and uses its FeedId.
                if (!isGroupFeed)
                {
                    ViewData["ParentName"] = parentFeed.Name;
                    ViewData["ParentStreamId"] = parentFeed.FeedId;
                }
                ViewData["Page"] = (PageSummary)stream;
                ViewData["Activity"] = activity;
                ViewData["PostToStreamId"] = feed.FeedId;
                ViewData["Settings"] = Backend.Current.Settings.GetSettings();
                ViewData["IsFollowing"] = Backend.Current.Feeds.IsFollowing((PageSummary)stream);
                return View("GroupActivity");
            }
            else if (stream is ListSummary)
            {
                ViewData["List"] = (ListSummary)stream;
                ViewData["Activity"] = activity;
                ViewData["PostToStreamId"] = feed.FeedId;

                return View("ListActivity");
            }
            else
            {
                // Streams of any other type answer 404.
                throw new HttpException(404, "Resource Not Found");
            }
        }

        /// <summary>
        /// Only user feeds have profiles. With no UserProfileUrl configured the built-in profile
        /// view is filled; otherwise the account's key in the AccountProvider/Name external system
        /// replaces {0} in that setting, so key jdoe fills {0} with jdoe.
        /// </summary>
        public ActionResult ViewProfile(string id)
        {
            IFeed feed;
            AccessLevel accessLevel;
            Utility.ResolveFeed(id, out feed, out accessLevel);

            if (feed.EntityTypeId != DatabaseConstants.EntityTypes.User)
            {
                throw new HttpException(404, "Resource Not Found");
            }

            string userProfileUrl = PulseConfiguration.Current.GetSettings().UserProfileUrl;
            // The as cast yields null if the stream is not an Account; the code below reads from
            // acct in both branches.
            Account acct = Backend.Current.Feeds.GetStreamByFeed(feed) as Account;

            if (string.IsNullOrWhiteSpace(userProfileUrl))
            {
                ViewData["Account"] = acct;
                ViewData["OrgChart"] = Backend.Current.Accounts.GetOrgChart(acct);
                ViewData["Expertise"] = Backend.Current.Feeds.ListListExpertiseByAccount(acct.Id);

                return View();
            }
            else
            {
                // Takes the first link for that external system; an account with no such link
                // answers 404.
                var externalLink = Backend.Current.Accounts.ListExternalSystemLinksForAccount(acct)
                                                           .Where(x => x.ExternalSystem == "AccountProvider/Name")
                                                           .FirstOrDefault();

                if (externalLink != null)
                {
                    return Ajax.RedirectResult(string.Format(userProfileUrl, externalLink.Key));
                }

                throw new HttpException(404, "Resource Not Found");
            }
        }

        /// <summary>
        /// Prepares the create-group form: the proposed access gives Employees Contribute and the
        /// creator Administer, all four levels are offered, and Contribute is preselected.
        /// </summary>
        public ActionResult CreateGroup()
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

            Nordetra.Security.Access defaultAccess = new Nordetra.Security.Access();

            Group employee = Backend.Current.Accounts.GetGroup(DatabaseConstants.GroupIds.Employees);
            defaultAccess.PrincipalAccess.Add(new PrincipalAccess(employee, AccessLevel.Contribute));
            defaultAccess.PrincipalAccess.Add(new PrincipalAccess(PulseContext.Current.SecurityContext.Account, AccessLevel.Administer));

            var settings = Backend.Current.Settings.GetSettings();
            ViewData["Settings"] = settings;
            // Prefix and suffix are passed only when pages may have their own address, so the form
            // can build one around the name.
            if (settings.NotificationEmailConfig != null && settings.NotificationEmailConfig.PageCanHaveAddress)
            {
                ViewData["EmailPrefix"] = settings.NotificationEmailConfig.PageAddressPrefix;
                ViewData["EmailSuffix"] = settings.NotificationEmailConfig.PageAddressSuffix;
            }
            ViewData["EmployeeGroup"] = employee;
            ViewData["AllowedPrincipals"] = defaultAccess;
            ViewData["DefaultAccessLevel"] = AccessLevel.Contribute;
            ViewData["AllowedAccessLevels"] = new AccessLevel[] { AccessLevel.Read, AccessLevel.Contribute, AccessLevel.Write, AccessLevel.Administer };

            return View();
        }

        /// <summary>
        /// Tags start with Read for all users and may only be set to Read or Contribute;
        /// IncludeCustomers and IncludeAnonymous are set false for the view.
        /// </summary>
        public ActionResult CreateTag()
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

            Nordetra.Security.Access defaultAccess = new Nordetra.Security.Access();

            Group all = Backend.Current.Accounts.GetGroup(DatabaseConstants.GroupIds.AllUsers);
            defaultAccess.PrincipalAccess.Add(new PrincipalAccess(all, AccessLevel.Read));

            // The view reads the group under the EmployeeGroup key, so the AllUsers group is
            // stored under that key here.
            ViewData["EmployeeGroup"] = all;
            ViewData["AllowedPrincipals"] = defaultAccess;
            ViewData["DefaultAccessLevel"] = AccessLevel.Read;
            ViewData["AllowedAccessLevels"] = new AccessLevel[] { AccessLevel.Read, AccessLevel.Contribute };
            ViewData["IncludeCustomers"] = false;
            ViewData["IncludeAnonymous"] = false;
            return View("CreateList");
        }

        /// <summary>
        /// Only administrators may create systems; the form gets the same default access as a group
        /// plus the configured domain security providers.
        /// </summary>
        public ActionResult CreateSystem()
        {
            if (!PulseContext.Current.SecurityContext.IsAdministrator)
            {
                throw new HttpException(403, "Forbidden");
            }

            Nordetra.Security.Access defaultAccess = new Nordetra.Security.Access();

            Group employee = Backend.Current.Accounts.GetGroup(DatabaseConstants.GroupIds.Employees);
            defaultAccess.PrincipalAccess.Add(new PrincipalAccess(employee, AccessLevel.Contribute));
            defaultAccess.PrincipalAccess.Add(new PrincipalAccess(PulseContext.Current.SecurityContext.Account, AccessLevel.Administer));

            ViewData["DomainSecurityProviders"] = PulseConfiguration.Current.GetSettings().DomainSecurityProviders;
            ViewData["EmployeeGroup"] = employee;
            ViewData["AllowedPrincipals"] = defaultAccess;
            ViewData["DefaultAccessLevel"] = AccessLevel.Contribute;
            ViewData["AllowedAccessLevels"] = new AccessLevel[] { AccessLevel.Read, AccessLevel.Contribute, AccessLevel.Write, AccessLevel.Administer };

            return View();
        }

        /// <summary>
        /// Adds a feed to a system the caller administers. The feed must belong to a SystemAccount,
        /// otherwise 404; Employees and the caller both start with Write, and Write is the only
        /// level offered.
        /// </summary>
        public ActionResult CreateSystemFeed(Guid id)
        {
            IFeed liveFeed;
            AccessLevel accessLevel;
            Utility.ResolveFeed(id, out liveFeed, out accessLevel);

            if (accessLevel != AccessLevel.Administer)
            {
                throw new HttpException(403, "Forbidden");
            }

            SystemAccount systemAccount = Backend.Current.Accounts.GetAccountByFeed(liveFeed.FeedId) as SystemAccount;
            if (systemAccount == null)
            {
                throw new HttpException(404, "Resource Not Found");
            }

            Nordetra.Security.Access defaultAccess = new Nordetra.Security.Access();

            Group employee = Backend.Current.Accounts.GetGroup(DatabaseConstants.GroupIds.Employees);
            defaultAccess.PrincipalAccess.Add(new PrincipalAccess(employee, AccessLevel.Write));
            defaultAccess.PrincipalAccess.Add(new PrincipalAccess(PulseContext.Current.SecurityContext.Account, AccessLevel.Write));

            ViewData["EmployeeGroup"] = employee;
            ViewData["AllowedPrincipals"] = defaultAccess;
            ViewData["DefaultAccessLevel"] = AccessLevel.Write;
            ViewData["AllowedAccessLevels"] = new AccessLevel[] { AccessLevel.Write };

            return View(systemAccount);
        }

        [ValidateInput(false)]
        public ActionResult Experts(string tag)
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

            // The tag is passed on as given; request validation is off for this action.
            var experts = Backend.Current.Reports.GetExpertsByTag(tag);

            ViewData["Tag"] = tag;
            // Picks the caller's own entry from the experts, or null when the caller is not among
            // them; each entry's User is cast to Account for the comparison.
            ViewData["PersonalExpertise"] = experts.Where(e => ((Account)e.User).Id == PulseContext.Current.SecurityContext.Account.Id).FirstOrDefault();
            ViewData["Experts"] = experts;

            return View("Experts");
        }

        public ActionResult Question(Guid questionId)
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

            Activity activity;
            IFeed feed;
            AccessLevel activityAccessLevel;
            // Resolves the activity with its feed and the caller's access level on it.
            Utility.ResolveActivity(questionId, out activity, out feed, out activityAccessLevel);

            // Any activity that is not a question answers 404.
            if (activity is QuestionActivity)
            {
                return getQuestionView(activity as QuestionActivity, activityAccessLevel);
            }
            else
            {
                throw new HttpException(404, "Resource Not Found");
            }
        }

        /// <summary>
        /// Shared by MyActivity, Activity and Question. It adds the detail-view data and CanEdit
        /// from the activity's access level on top of whatever ViewData the caller already set.
        /// </summary>
        public ActionResult getQuestionView(QuestionActivity question, AccessLevel activityAccessLevel)
        {
            ViewData["DetailView"] = true;
            ViewData["FeaturedLists"] = Backend.Current.Accounts.ListListSuggestionsForQuestions();
            ViewData["FeaturedPeople"] = Backend.Current.Accounts.ListAccountSuggestionsForQuestions();
            ViewData["ListExpertise"] = Backend.Current.Feeds.ListListExpertiseByAccount(PulseContext.Current.SecurityContext.Account.Id);
            ViewData["CanEdit"] = (activityAccessLevel == AccessLevel.Administer);

            return View("Question", question);
        }

        public ActionResult UnansweredQuestions()
        {
            return View("UnansweredQuestions");
        }

        public ActionResult AskQuestion()
        {
            return View("AskQuestion");
        }

        /// <summary>
        /// Lists the caller's notifications. With previousKey it pages back 20 at a time, otherwise
        /// it lists the recent set; sinceKey is only passed on to the view.
        /// </summary>
        public ActionResult Notifications(string type, string sinceKey, string previousKey)
        {
            //Secured by ReadGuard
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }
            NotificationSet notifications = null;
            if (!string.IsNullOrWhiteSpace(previousKey))
            {
                // type defaults to all and is parsed ignoring case; a name that is not a
                // NotificationFilter makes Enum.Parse throw ArgumentException.
                notifications = Backend.Current.Activities.ListPreviousNotifications((NotificationFilter)Enum.Parse(typeof(NotificationFilter), type ?? "all", true), previousKey, 20);
            }
            else
            {
                notifications = Backend.Current.Activities.ListRecentNotifications((NotificationFilter)Enum.Parse(typeof(NotificationFilter), type ?? "all", true));
            }

            // The unread count is loaded on every call, before the result is checked.
            ViewData["UnreadTotal"] = Backend.Current.Activities.GetUnreadNotificationCount();

            if (notifications != null)
            {
                ViewData["SinceKey"] = sinceKey;
                ViewData["PreviousKey"] = previousKey;
                return View("ViewNotifications", notifications);
            }
            else
            {
                throw new HttpException(404, "Resource Not Found");
            }
        }

        /// <summary>
        /// Settings page for a stream the caller administers. It branches by stream type into
        /// SystemSettings, MySettings, EditGroup or EditList.
        /// </summary>
        public ActionResult Settings(string id)
        {
            //Secured by ReadGuard
            if (PulseContext.Current.SecurityContext.IsAnonymous)
            {
                throw new HttpException(403, "Forbidden");
            }

            IFeed feed;
            AccessLevel accessLevel;
            Utility.ResolveFeed(id, out feed, out accessLevel);
            // Anything below Administer on the resolved feed is refused before the stream is
            // loaded.
            if (accessLevel != AccessLevel.Administer)
            {
                throw new HttpException(403, "Forbidden");
            }

            IHasFeed stream;
            try
            {
                stream = Backend.Current.Feeds.GetStreamByFeed(feed);
            }
            catch (Nordetra.Data.ItemNotFoundException)
            {
                throw new HttpException(404, "Resource Not Found");
            }
             
            //Used in views
            Group employee = Backend.Current.Accounts.GetGroup(DatabaseConstants.GroupIds.Employees);
            // Set for every stream type because the settings views read it.
            ViewData["EmployeeGroup"] = employee;

            if (stream is Account)
            {
                ViewData["Account"] = stream;
                ViewData["AccountId"] = ((Account)stream).Id;

                if (stream is SystemAccount)
                {
                    DomainSecurity ds = Backend.Current.Feeds.GetDomainSecurity(feed);
                    ViewData["DomainSecurityProviders"] = PulseConfiguration.Current.GetSettings().DomainSecurityProviders;
                    // Null when the system has no domain security record.
                    ViewData["DomainSecurityProviderId"] = ds==null?null:ds.DomainSecurityProviderId;

                    Nordetra.Security.Access access = Backend.Current.Feeds.GetStreamAccess(stream);
                    // When the stored access lacks the Employees group and the system is public,
                    // Employees are added at Contribute to the access object handed to the view,
                    // so a public system shows employees as contributors.
                    if (!access.PrincipalAccess.Any(x => x.Principal.Id == DatabaseConstants.GroupIds.Employees))
                    {
                        if (Backend.Current.Feeds.IsPublic(stream as Account))
                        {
                            Group allEmployees = Backend.Current.Accounts.GetGroup(DatabaseConstants.GroupIds.Employees);
                            access.PrincipalAccess.Add(new PrincipalAccess(allEmployees, AccessLevel.Contribute));
                        }
                    }
                    ViewData["AllowedPrincipals"] = access;
                    ViewData["DefaultAccessLevel"] = AccessLevel.Contribute;
                    ViewData["AllowedAccessLevels"] = new AccessLevel[] { AccessLevel.Read, AccessLevel.Contribute, AccessLevel.Write, AccessLevel.Administer };

                    X509Certificate2 cert = Backend.Current.Accounts.GetSystemCertificate((SystemAccount)stream);
                    if (cert != null)
                    {
                        // GetCertHashString gives the certificate's hash as a hexadecimal string,
                        // shown as the thumbprint.
                        ViewData["X509CertificateThumbprint"] = cert.GetCertHashString();
                    }

                    return View("SystemSettings");
                }
                else if (PulseContext.Current.SecurityContext.Is(feed))
                {
                    //Secured by ReadGuard on frontend
                    ViewData["NotificationSetting"] = Backend.Current.Accounts.GetMyNotificationSetting();
                    ViewData["OrgChart"] = Backend.Current.Accounts.GetOrgChart(PulseContext.Current.SecurityContext.Account);
                    // The profile can be edited only when the account is not synchronized from
                    // elsewhere.
                    ViewData["AllowProfileEdit"] = !Backend.Current.Accounts.AccountIsSyncronized(PulseContext.Current.SecurityContext.Account);
                    ViewData["MyAccount"] = Backend.Current.Accounts.GetAccount(PulseContext.Current.SecurityContext.Account.Id);
                    return View("MySettings");
                }
                else
                {
                    // A user account other than the caller's own is refused, even with Administer
                    // access.
                    throw new HttpException(403, "Forbidden");
                }
            }
            else if (stream is PageSummary)
            {
                Nordetra.Security.Access access = Backend.Current.Feeds.GetStreamAccess(stream);
                ViewData["AllowedPrincipals"] = access;
                ViewData["DefaultAccessLevel"] = AccessLevel.Contribute;
                ViewData["AllowedAccessLevels"] = new AccessLevel[] { AccessLevel.Read, AccessLevel.Contribute, AccessLevel.Write, AccessLevel.Administer };

                var settings = Backend.Current.Settings.GetSettings();
                ViewData["Settings"] = settings;

                var page = (PageSummary)stream;
                ViewData["Page"] = page;
                if (settings.NotificationEmailConfig != null && settings.NotificationEmailConfig.PageCanHaveAddress)
                {
                    ViewData["EmailPrefix"] = settings.NotificationEmailConfig.PageAddressPrefix;
                    ViewData["EmailSuffix"] = settings.NotificationEmailConfig.PageAddressSuffix;
                    // The page's stored address is passed along with the prefix and suffix so the
                    // form shows the current value.
                    ViewData["EmailAddress"] = page.EmailAddress;
                }

                ViewData["IsSystemFeed"] = Backend.Current.Feeds.IsSystemFeed(page.FeedId);

                var editFilter = Backend.Current.Feeds.GetPrimaryPageFeedFilter((PageSummary)stream);
                // When the page has a primary filter the caller also needs Administer on that
                // filter; a page without one still renders EditGroup, just without the filter and
                // feed source data.
                if (editFilter != null)
                {
                    if (!Backend.Current.Feeds.CanAccess(AccessLevel.Administer, editFilter))
                    {
                        throw new HttpException(403, "Forbidden");
                    }

                    ViewData["EmployeeGroup"] = Backend.Current.Accounts.GetGroup(DatabaseConstants.GroupIds.Employees);
                    ViewData["StreamId"] = feed.FeedId;
                    ViewData["Feed"] = editFilter;
                    var feedSource = Backend.Current.Feeds.GetFeedSource(editFilter.FeedFilterId);
                    ViewData["FeedSource"] = feedSource;
                }

                return View("EditGroup");
            }
            else if (stream is ListSummary)
            {
                Nordetra.Security.Access access = Backend.Current.Feeds.GetStreamAccess(stream);
                ViewData["AllowedPrincipals"] = access;
                ViewData["DefaultAccessLevel"] = AccessLevel.Read;
                // Lists offer only Read and Contribute, the same choice as on the create form.
                ViewData["AllowedAccessLevels"] = new AccessLevel[] { AccessLevel.Read, AccessLevel.Contribute };

                ViewData["List"] = (ListSummary)stream;
                // Parent and children are loaded so the edit form can show where the list sits in
                // its hierarchy.
                ViewData["ParentList"] = Backend.Current.Feeds.GetListParent((ListSummary)stream);
                ViewData["ChildLists"] = Backend.Current.Feeds.ListListChildren((ListSummary)stream);
                ViewData["IncludeCustomers"] = false;
                ViewData["IncludeAnonymous"] = false;

                return View("EditList");
            }

            // Reached when the stream is none of the handled types.
            throw new HttpException(404, "Resource Not Found");

        }

        /// <summary>
        /// Creates or updates the page for the requested URL under parentAccount, using url,
        /// externalKey, title, description and an optional entity type code from the request.
        /// </summary>
        private void createOrUpdatePage(Account parentAccount)
        {
            string url = Request["url"];
            string externalKey = Request["externalKey"];
            string title = Request["title"];
            string description = Request["description"];

            EntityType entityType = null;
            if (Request["entityType"] != null)
            {
                // An entity type is looked up only when the request names one; otherwise null is
                // passed on.
                entityType = Backend.Current.Feeds.GetEntityTypeByCode(Request["entityType"]);
            }

            // isProxied is true when there is no request signer or the signer is not a system
            // account; this includes the unsigned parentId path of DynamicPageEmbed.
            bool isProxied = PulseContext.Current.SecurityContext.RequestSigner == null || !(PulseContext.Current.SecurityContext.RequestSigner is SystemAccount);
            Backend.Current.Feeds.CreateOrUpdatePageForUrl(parentAccount, url, title, description, externalKey, entityType, isProxied);

        }
    }
}
