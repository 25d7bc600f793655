/*
 * Serves report pages and CSV downloads built from statistics returned by Backend.Current.Reports.
 * Most reports come as a trio of actions: a bare action that renders with default settings, a
 * ReportResults action that takes a date range (and, for account activity, an account id), and an
 * Export action. View actions pass a backend method group to a getReportView overload chosen by
 * the delegate's parameter list. That overload fills in a default range, picks a grouping period
 * where the backend takes one, and puts the results and formatted dates into ViewData. Export
 * actions call the backend themselves and hand a header row and a row-mapping lambda to getExport,
 * which writes CSV straight into Response and then returns View().
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pulse.Web.UI.Controllers
{
    /// <summary>
    /// Zero duration with NoStore keeps the response out of the output cache and tells clients not
    /// to store it, so every request reruns the backend query and every export is regenerated.
    /// </summary>
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    public class ReportsController : Controller
    {
        #region Public ActionResults

        /// <summary>
        /// Renders the Index view with no model and no ViewData.
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult UserCount()
        {
            // GetUserCountByDate is called elsewhere with (start, end, period), so this binds to
            // the period-aware getReportView overload with no dates, giving the default seven-day
            // range ending today.
            return getReportView(Backend.Current.Reports.GetUserCountByDate);
        }

        /// <summary>
        /// The DateTime parameters are non-nullable, so model binding must supply both; the
        /// seven-day default in getReportView only applies to the parameterless actions.
        /// </summary>
        public ActionResult UserCountReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetUserCountByDate, startDate, endDate);
        }

        public ActionResult UserCountExport(DateTime startDate, DateTime endDate)
        {
            // Exports always request ReportPeriod.Day, whatever the range length. A 60-day range
            // exports daily rows even though the matching view groups it by week.
            List<UserCountStatistic> results = Backend.Current.Reports.GetUserCountByDate(startDate, endDate, ReportPeriod.Day);
            return getExport(results, new string[] { "Date", "Count" }, "UserCountExport", item =>
                {
                    // getExport takes a non-generic IList, so each row arrives as object and must
                    // be cast back to the element type the backend returned.
                    UserCountStatistic si = (UserCountStatistic) item;
                    return new object[] { si.Period.ToShortDateString(), si.Count };
                });
        }

        public ActionResult OverallActivity()
        {
            return getReportView(Backend.Current.Reports.GetSystemActivityByDate);
        }

        public ActionResult OverallActivityReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetSystemActivityByDate, startDate, endDate);
        }

        public ActionResult OverallActivityExport(DateTime startDate, DateTime endDate)
        {
            List<SystemActivityStatistic> results = Backend.Current.Reports.GetSystemActivityByDate(startDate, endDate, ReportPeriod.Day);
            return getExport(results, new string[] { "Date", "Count" }, "OverallActivityExport", item =>
            {
                SystemActivityStatistic sas = (SystemActivityStatistic) item;
                return new object[] { sas.Period.ToShortDateString(), sas.Count };
            });
        }

        public ActionResult AccountActivity()
        {
            return getReportView(Backend.Current.Reports.GetAccountActivityByDate);
        }

        public ActionResult AccountActivityReportResults(Guid accountId, DateTime startDate, DateTime endDate)
        {
            // The Guid converts implicitly to the Guid? parameter. This makes the overload resolve
            // the account through GetAccountByFeed instead of using the signed-in account.
            return getReportView(Backend.Current.Reports.GetAccountActivityByDate, accountId, startDate, endDate);
        }

        public ActionResult AccountActivityExport(Guid accountId, DateTime startDate, DateTime endDate)
        {
            List<AccountActivityStatistic> results = Backend.Current.Reports.GetAccountActivityByDate(accountId, startDate, endDate, ReportPeriod.Day);
            // Columns and cell values pair up by position, so the header array and the object
            // array returned by the lambda must stay the same length and order.
            return getExport(results, new string[] { "First Name", "Last Name", "Date", "Count" }, "UserActivityExport", item =>
            {
                AccountActivityStatistic uas = (AccountActivityStatistic) item;
                return new object[] { uas.FirstName, uas.LastName, uas.Period.ToShortDateString(), uas.Count };
            });
        }

        public ActionResult MostActiveAccounts()
        {
            // GetMostActiveAccounts takes only two dates, so this uses the two-date overload:
            // ViewData gets StartDate and EndDate but no ReportPeriod.
            return getReportView(Backend.Current.Reports.GetMostActiveAccounts);
        }

        public ActionResult MostActiveAccountsReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostActiveAccounts, startDate, endDate);
        }

        public ActionResult MostActiveAccountsExport(DateTime startDate, DateTime endDate)
        {
            List<AccountActivityStatistic> results = Backend.Current.Reports.GetMostActiveAccounts(startDate, endDate);
            return getExport(results, new string[] { "First Name", "Last Name", "Count" }, "MostActivePeopleExport", item =>
            {
                AccountActivityStatistic uas = (AccountActivityStatistic) item;
                return new object[] { uas.FirstName, uas.LastName, uas.Count };
            });
        }

        public ActionResult MostActiveGroups()
        {
            // The groups report reads from GetMostActivePages, and its export writes each
            // PageActivityStatistic's Name as the group name.
            return getReportView(Backend.Current.Reports.GetMostActivePages);
        }

        public ActionResult MostActiveGroupsReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostActivePages, startDate, endDate);
        }

        public ActionResult MostActiveGroupsExport(DateTime startDate, DateTime endDate)
        {
            var results = Backend.Current.Reports.GetMostActivePages(startDate, endDate);
            return getExport(results, new string[] { "Group Name", "Count" }, "MostActiveGroupsExport",
                                                        item =>
                                                            {
                                                                PageActivityStatistic pas =
                                                                    (PageActivityStatistic) item;
                                                                return new object[] {pas.Name, pas.Count};
                                                            });
        }

        public ActionResult MostFollowedAccounts()
        {
            // GetMostFollowedAccounts takes no arguments, so the Func<object> overload is used and
            // no date range is set or shown.
            return getReportView(Backend.Current.Reports.GetMostFollowedAccounts);
        }

        /// <summary>
        /// Takes no range and makes the same call as MostFollowedAccounts, so both actions return
        /// identical results apart from the view name.
        /// </summary>
        public ActionResult MostFollowedAccountsReportResults()
        {
            return getReportView(Backend.Current.Reports.GetMostFollowedAccounts);
        }

        public ActionResult MostFollowedAccountsExport()
        {
            // The export is likewise unbounded by date and writes every account the backend
            // returns.
            var results = Backend.Current.Reports.GetMostFollowedAccounts();
            return getExport(results, new string[] { "First Name", "Last Name", "Count" }, "MostFollowedPeopleExport", item =>
            {
                AccountActivityStatistic uas = (AccountActivityStatistic)item;
                return new object[] { uas.FirstName, uas.LastName, uas.Count };
            });
        }

        public ActionResult MostLikedAccounts()
        {
            return getReportView(Backend.Current.Reports.GetMostLikedAccounts);
        }

        public ActionResult MostLikedAccountsReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostLikedAccounts, startDate, endDate);
        }

        public ActionResult MostLikedAccountsExport(DateTime startDate, DateTime endDate)
        {
            var results = Backend.Current.Reports.GetMostLikedAccounts(startDate, endDate);
            return getExport(results, new string[] { "First Name", "Last Name", "Count" }, "MostLikedPeopleExport", item =>
            {
                AccountActivityStatistic uas = (AccountActivityStatistic)item;
                return new object[] { uas.FirstName, uas.LastName, uas.Count };
            });
        }

        public ActionResult MostCommentedAccounts()
        {
            return getReportView(Backend.Current.Reports.GetMostCommentedAccounts);
        }

        public ActionResult MostCommentedAccountsReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostCommentedAccounts, startDate, endDate);
        }

        public ActionResult MostCommentedAccountsExport(DateTime startDate, DateTime endDate)
        {
            var results = Backend.Current.Reports.GetMostCommentedAccounts(startDate, endDate);
            return getExport(results, new string[] { "First Name", "Last Name", "Count" }, "MostCommentedPeopleExport", item =>
            {
                AccountActivityStatistic uas = (AccountActivityStatistic)item;
                return new object[] { uas.FirstName, uas.LastName, uas.Count };
            });
        }

        public ActionResult MostLikedActivities()
        {
            return getReportView(Backend.Current.Reports.GetMostLikedActivities);
        }

        public ActionResult MostLikedActivitiesReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostLikedActivities, startDate, endDate);
        }

        public ActionResult MostLikedActivitiesExport(DateTime startDate, DateTime endDate)
        {
            var results = Backend.Current.Reports.GetMostLikedActivities(startDate, endDate);
            // Posted By comes from PostedBy.DisplayName, and Text passes through sanitizeCsv, so
            // any commas and line breaks in the post text are removed or flattened.
            return getExport(results, new string[] { "Posted By", "Text", "Total Likes" }, "MostLikedActivitiesExport", item =>
                                                                                                 {
                                                                                                     var ta =
                                                                                                         (TopLevelActivity)
                                                                                                         item;
                                                                                                     return new object[]
                                                                                                                {
                                                                                                                    ta.PostedBy.DisplayName, ta.Text, ta.TotalLikes
                                                                                                                };
                                                                                                 });
        }

        public ActionResult MostCommentedActivities()
        {
            return getReportView(Backend.Current.Reports.GetMostCommentedActivities);
        }

        public ActionResult MostCommentedActivitiesReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostCommentedActivities, startDate, endDate);
        }

        public ActionResult MostCommentedActivitiesExport(DateTime startDate, DateTime endDate)
        {
            var results = Backend.Current.Reports.GetMostCommentedActivities(startDate, endDate);
            return getExport(results, new string[] { "Posted By", "Text", "Total Comments" }, "MostCommentedActivitiesExport", item =>
            {
                var ta = (TopLevelActivity)item;
                return new object[] { ta.PostedBy.DisplayName, ta.Text, ta.TotalComments };
            });
        }

        public ActionResult MostLikedFileShares()
        {
            return getReportView(Backend.Current.Reports.GetMostLikedFileShares);
        }

        public ActionResult MostLikedFileSharesReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostLikedFileShares, startDate, endDate);
        }

        public ActionResult MostLikedFileSharesExport(DateTime startDate, DateTime endDate)
        {
            List<Activity> results = Backend.Current.Reports.GetMostLikedFileShares(startDate, endDate);
            // Results are typed List<Activity>, yet every row is cast to ShareFileActivity. A row
            // of another type throws InvalidCastException after the header and earlier rows have
            // already been written to Response.
            return getExport(results, new string[] { "Posted By", "Text", "File Name", "Total Likes" }, "MostLikedFileSharesExport", item =>
            {
                ShareFileActivity fa = (ShareFileActivity)item;
                return new object[] { fa.PostedBy.DisplayName, fa.Text, fa.FileName, fa.TotalLikes };
            });
        }

        public ActionResult MostCommentedFileShares()
        {
            return getReportView(Backend.Current.Reports.GetMostCommentedFileShares);
        }

        public ActionResult MostCommentedFileSharesReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostCommentedFileShares, startDate, endDate);
        }

        public ActionResult MostCommentedFileSharesExport(DateTime startDate, DateTime endDate)
        {
            List<Activity> results = Backend.Current.Reports.GetMostCommentedFileShares(startDate, endDate);
            return getExport(results, new string[] { "Posted By", "Text", "File Name", "Total Comments" }, "MostCommentedFileSharesExport", item =>
            {
                ShareFileActivity fa = (ShareFileActivity)item;
                return new object[] { fa.PostedBy.DisplayName, fa.Text, fa.FileName, fa.TotalComments };
            });
        }

        public ActionResult MostLikedImageShares()
        {
            return getReportView(Backend.Current.Reports.GetMostLikedImageShares);
        }

        public ActionResult MostLikedImageSharesReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostLikedImageShares, startDate, endDate);
        }

        public ActionResult MostLikedImageSharesExport(DateTime startDate, DateTime endDate)
        {
            List<Activity> results = Backend.Current.Reports.GetMostLikedImageShares(startDate, endDate);
            return getExport(results, new string[] { "Posted By", "Text", "Total Likes" }, "MostLikedImageSharesExport", item =>
            {
                // Image shares are read through TopLevelActivity, so unlike file and link shares
                // there is no type-specific column.
                TopLevelActivity ta = (TopLevelActivity)item;
                return new object[] { ta.PostedBy.DisplayName, ta.Text, ta.TotalLikes };
            });
        }

        public ActionResult MostCommentedImageShares()
        {
            return getReportView(Backend.Current.Reports.GetMostCommentedImageShares);
        }

        public ActionResult MostCommentedImageSharesReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostCommentedImageShares, startDate, endDate);
        }

        public ActionResult MostCommentedImageSharesExport(DateTime startDate, DateTime endDate)
        {
            List<Activity> results = Backend.Current.Reports.GetMostCommentedImageShares(startDate, endDate);
            return getExport(results, new string[] { "Posted By", "Text", "Total Comments" }, "MostCommentedImageSharesExport", item =>
            {
                TopLevelActivity ta = (TopLevelActivity)item;
                return new object[] { ta.PostedBy.DisplayName, ta.Text, ta.TotalComments };
            });
        }

        public ActionResult MostLikedLinkShares()
        {
            return getReportView(Backend.Current.Reports.GetMostLikedLinkShares);
        }

        public ActionResult MostLikedLinkSharesReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostLikedLinkShares, startDate, endDate);
        }

        public ActionResult MostLikedLinkSharesExport(DateTime startDate, DateTime endDate)
        {
            List<Activity> results = Backend.Current.Reports.GetMostLikedLinkShares(startDate, endDate);
            return getExport(results, new string[] { "Posted By", "Text", "Link URL", "Total Likes" }, "MostLikedLinkSharesExport", item =>
            {
                // Rows must be ShareLinkActivity for LinkUrl; commas in the URL are stripped by
                // sanitizeCsv like any other field.
                ShareLinkActivity la = (ShareLinkActivity)item;
                return new object[] { la.PostedBy.DisplayName, la.Text, la.LinkUrl, la.TotalLikes };
            });
        }

        public ActionResult MostCommentedLinkShares()
        {
            return getReportView(Backend.Current.Reports.GetMostCommentedLinkShares);
        }

        public ActionResult MostCommentedLinkSharesReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetMostCommentedLinkShares, startDate, endDate);
        }

        public ActionResult MostCommentedLinkSharesExport(DateTime startDate, DateTime endDate)
        {
            List<Activity> results = Backend.Current.Reports.GetMostCommentedLinkShares(startDate, endDate);
            return getExport(results, new string[] { "Posted By", "Text", "Link URL", "Total Comments" }, "MostCommentedLinkSharesExport", item =>
            {
                ShareLinkActivity la = (ShareLinkActivity)item;
                return new object[] { la.PostedBy.DisplayName, la.Text, la.LinkUrl, la.TotalComments };
            });
        }

        public ActionResult TrendingWords()
        {
            return getReportView(Backend.Current.Reports.GetTrendingWords);
        }

        public ActionResult TrendingWordsReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetTrendingWords, startDate, endDate);
        }

        public ActionResult TrendingWordsExport(DateTime startDate, DateTime endDate)
        {
            // This export writes its own CSV instead of using getExport, because it keeps only
            // some rows and adds a computed rank column.
            List<WordStatistic> results = Backend.Current.Reports.GetTrendingWords(startDate, endDate);
            Response.Clear();
            Response.ClearHeaders();
            Response.AddHeader("content-disposition", "attachment; filename=TrendingWordsExport.csv");
            Response.ContentType = "text/csv";
            Response.ClearContent();
            // The header has a space after the comma, and each data line below keeps the same ", "
            // separator.
            Response.Write("Rank, Word");
            Response.Write(Environment.NewLine);
            var rank = 1;
            // Rank counts only rows that are written, in the order the backend returns them. If
            // results hold days one through seven and endDate is day seven, only day seven's words
            // are output, ranked 1, 2, 3 and so on.
            foreach (WordStatistic row in results)
            {
                // Comparing short date strings matches on calendar date and ignores time of day.
                // Both sides use the same culture format, so the match works in any culture.
                if (row.Period.ToShortDateString() == endDate.ToShortDateString())
                {
                    Response.Write(rank++ + ", " + sanitizeCsv(row.Word));
                    Response.Write(Environment.NewLine);
                }
            }
            // The CSV text is already in Response, and the returned ViewResult for this action
            // renders into the same response after it.
            return View();
        }

        public ActionResult StorageUsage()
        {
            return getReportView(Backend.Current.Reports.GetStorageUsageByDate);
        }

        public ActionResult StorageUsageReportResults(DateTime startDate, DateTime endDate)
        {
            return getReportView(Backend.Current.Reports.GetStorageUsageByDate, startDate, endDate);
        }

        public ActionResult StorageUsageExport(DateTime startDate, DateTime endDate)
        {
            List<StorageUsage> results = Backend.Current.Reports.GetStorageUsageByDate(startDate, endDate);
            // Total storage is computed here rather than read from the backend: a FileSize of 120
            // and an ImageSize of 30 give a first numeric column of 150.
            return getExport(results, new string[] { "Date", "Total Storage (KB)", "File Storage (KB)", "Image Storage (KB)" }, "StorageUsageExport", item =>
            {
                StorageUsage su = (StorageUsage)item;
                return new object[] { su.Period.ToShortDateString(), su.FileSize + su.ImageSize, su.FileSize, su.ImageSize };
            });
        }

        #endregion
        #region Private Methods
        
        /// <summary>
        /// Bounds the number of points a chart-style report gets before grouping switches to a
        /// coarser period.
        /// </summary>
        private const int MAXDATAPOINTS = 21;

        /// <summary>
        /// Uses the full TimeSpan, time of day included. Spans under 21 days give Day, under 147
        /// days (21 × 7) give Week, and longer spans give Month. The default six-day span gives
        /// Day, exactly 21 days gives Week, and 200 days gives Month.
        /// </summary>
        private ReportPeriod getReportPeriod(DateTime startDate, DateTime endDate)
        {
            ReportPeriod period;
            TimeSpan timeSpan = endDate - startDate;
            if (timeSpan.TotalDays < MAXDATAPOINTS)
                period = ReportPeriod.Day;
            else if (timeSpan.TotalDays < MAXDATAPOINTS * 7)
                period = ReportPeriod.Week;
            else
                period = ReportPeriod.Month;

            return period;
        }

        /// <summary>
        /// Builds a label for one period bucket using the current culture's day and month names.
        /// Week labels get a "Week of " prefix, Month shows only month and year, and any enum value
        /// not listed yields an empty string.
        /// </summary>
        public static string ToPeriodDateString(DateTime date, ReportPeriod period)
        {
            string dateString;
            switch (period)
            {
                case ReportPeriod.Day:
                    dateString = date.ToString("dddd, MMMM d, yyyy");
                    break;
                case ReportPeriod.Week:
                    dateString = "Week of " + date.ToString("MMMM d, yyyy");
                    break;
                case ReportPeriod.Month:
                    dateString = date.ToString("MMMM yyyy");
                    break;
                default:
                    dateString = String.Empty;
                    break;
            }

            return dateString;
        }

        /// <summary>
        /// For backend calls with no parameters; only ReportResults is set, so the view gets no
        /// dates or period.
        /// </summary>
        private ViewResult getReportView(Func<object> getResults)
        {
            var results = getResults();

            ViewData["ReportResults"] = results;
            return View(results);
        }

        /// <summary>
        /// Takes a two-date backend call and stores the results and formatted range in ViewData,
        /// but no ReportPeriod.
        /// </summary>
        private ViewResult getReportView(Func<DateTime, DateTime, object> getResults, DateTime? startDate = null,
                                         DateTime? endDate = null)
        {
            // With no end date, the range ends at today's midnight. With no start date, it starts
            // six days before the end, covering seven calendar days inclusive. If only the end
            // date is given, the start is still computed from it.
            if (!endDate.HasValue) endDate = DateTime.Now.Date;
            if (!startDate.HasValue) startDate = endDate.Value.AddDays(-6).Date;

            object results = getResults(startDate.Value, endDate.Value);

            ViewData["ReportResults"] = results;
            // In a custom format string, "/" becomes the current culture's date separator, so this
            // text can differ between cultures.
            ViewData["StartDate"] = startDate.Value.ToString("MM/dd/yyyy");
            ViewData["EndDate"] = endDate.Value.ToString("MM/dd/yyyy");
            return View(results);
        }

        /// <summary>
        /// Same defaulting as the two-date overload, plus choosing a grouping period that is passed
        /// both to the backend and to the view.
        /// </summary>
        private ViewResult getReportView(Func<DateTime, DateTime, ReportPeriod, object> getResults,
                                         DateTime? startDate = null,
                                         DateTime? endDate = null)
        {
            if (!endDate.HasValue) endDate = DateTime.Now.Date;
            if (!startDate.HasValue) startDate = endDate.Value.AddDays(-6).Date;

            // The period depends only on span length, so the same range always groups the same
            // way, and the view can read it from ViewData["ReportPeriod"].
            ReportPeriod period = getReportPeriod(startDate.Value, endDate.Value);
            object results = getResults(startDate.Value, endDate.Value, period);

            ViewData["ReportResults"] = results;
            ViewData["ReportPeriod"] = period;
            ViewData["StartDate"] = startDate.Value.ToString("MM/dd/yyyy");
            ViewData["EndDate"] = endDate.Value.ToString("MM/dd/yyyy");
            return View(results);
        }

        /// <summary>
        /// Works like the period-aware overload but first resolves which account's activity to
        /// report.
        /// </summary>
        private ViewResult getReportView(Func<Guid, DateTime, DateTime, ReportPeriod, object> getResults,
                                         Guid? accountId = null, DateTime? startDate = null, DateTime? endDate = null)
        {
            if (!endDate.HasValue) endDate = DateTime.Now.Date;
            if (!startDate.HasValue) startDate = endDate.Value.AddDays(-6).Date;

            ReportPeriod period = getReportPeriod(startDate.Value, endDate.Value);
            // A supplied id is looked up as a feed id, and the account's own Id is what goes to
            // the backend. Without an id, the account in the current security context is used. If
            // the lookup yields null, account.Id below throws NullReferenceException.
            Account account = accountId.HasValue
                                  ? Backend.Current.Accounts.GetAccountByFeed(accountId.Value)
                                  : PulseContext.Current.SecurityContext.Account;
            object results = getResults(account.Id, startDate.Value, endDate.Value, period);

            // Both the account Id and FeedId go to the view, so its links can pass the feed id
            // back into AccountActivityReportResults, which resolves it through GetAccountByFeed.
            ViewData["AccountId"] = account.Id;
            ViewData["AccountFeedId"] = account.FeedId;
            ViewData["AccountName"] = account.DisplayName;
            ViewData["ReportResults"] = results;
            ViewData["ReportPeriod"] = period;
            ViewData["StartDate"] = startDate.Value.ToString("MM/dd/yyyy");
            ViewData["EndDate"] = endDate.Value.ToString("MM/dd/yyyy");
            return View(results);
        }

        /// <summary>
        /// Streams a CSV attachment into Response: first the headers joined by commas, then one
        /// line per item from getLine, with every cell passed through sanitizeCsv. Header text is
        /// not sanitized. The filename parameter becomes the download name with ".csv" appended.
        /// </summary>
        private ActionResult getExport(IList results, string[] headers, string fileName, Func<object, object[]> getLine)
        {
            // Clears anything already buffered before the attachment header and content type are
            // set, and ClearContent runs again before writing, so only the CSV body precedes the
            // view output.
            Response.Clear();
            Response.ClearHeaders();
            Response.AddHeader("content-disposition", string.Format("attachment; filename={0}.csv", fileName));
            Response.ContentType = "text/csv";
            Response.ClearContent();
            Response.Write(string.Join(",", headers));
            Response.Write(Environment.NewLine);
            foreach (object item in results)
            {
                // Fields are not quoted; sanitizeCsv removes the characters that would otherwise
                // split a field or a line. An empty results list yields just the header line.
                Response.Write(string.Join(",", getLine(item).Select(s=>sanitizeCsv(s))));
                Response.Write(Environment.NewLine);
            }
            return View();
        }

        /// <summary>
        /// Null becomes an empty cell. Otherwise ToString output has commas removed, and CRLF and
        /// LF each become one space. CRLF is replaced before LF so a Windows line break becomes a
        /// single space rather than a carriage return followed by a space: "a,b\r\nc" becomes "ab
        /// c". A lone carriage return is left unchanged.
        /// </summary>
        private string sanitizeCsv(object o)
        {
            return o == null
                       ? String.Empty
                       : o.ToString().Replace(",", String.Empty).Replace("\r\n", " ").Replace("\n", " ");
        }

        #endregion
    }
}
