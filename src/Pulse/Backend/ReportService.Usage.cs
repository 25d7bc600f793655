/*
 * Builds administrators' usage reports from the Activity, Account, Page, Subscription, FileVersion
 * and Image tables. Ranges are widened to whole days: inRange takes start.Date as @p0 and the day
 * after end as @p1, so any extra placeholder starts at @p2. The public methods delegate to a few
 * helpers. byPeriod buckets activity rows per day, week or month. ranking, accounts and responses
 * produce top-ten tables, and activities asks the activity cache for top posts. Every report
 * reaches demandAdministrator, which throws a 403 for non-administrators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// The usage reports for administrators, over the activities, accounts, pages and subscriptions of every feed.
    /// </summary>
    public partial class ReportService
    {
        /// <summary>
        /// Caps each ranking list, and each day's trending words, at ten entries.
        /// </summary>
        private const int top = 10;
        /// <summary>
        /// With start at day 1, 14:00 and end at day 3, the callers bind day 1, 00:00 and day 4,
        /// 00:00, so all of day 3 is included.
        /// </summary>
        private const string inRange = "a.PostedUtc >= @p0 AND a.PostedUtc < @p1";
        /// <summary>
        /// Padded with spaces at both ends, so the lookup of " word " matches whole entries only;
        /// "her" is not dropped even though "there" contains it.
        /// </summary>
        private const string stopWords = " the and for are but not you your all any can has have had was were will with this that from they them their there what when which who would about been into than then also just more some our out its ";

        /// <summary>
        /// Resolved from the current backend on every access, not cached.
        /// </summary>
        private static Database database
        {
            get { return Pulse.Web.Backend.Current.Database; }
        }

        public List<UserCountStatistic> GetUserCountByDate(DateTime start, DateTime end, ReportPeriod period)
        {
            // posters is true, so each period counts distinct posting accounts rather than
            // activities.
            return byPeriod(start, end, period, "", true, (day, count) => new UserCountStatistic { Period = day, Count = count });
        }

        public List<SystemActivityStatistic> GetSystemActivityByDate(DateTime start, DateTime end, ReportPeriod period)
        {
            return byPeriod(start, end, period, "", false, (day, count) => new SystemActivityStatistic { Period = day, Count = count });
        }

        public List<AccountActivityStatistic> GetAccountActivityByDate(Guid accountId, DateTime start, DateTime end, ReportPeriod period)
        {
            demandAdministrator();
            var name = Pulse.Web.Backend.Current.Accounts.GetAccount(accountId).DisplayName;
            // accountId is appended after the two range bounds, which makes it @p2 in the extra
            // condition.
            return byPeriod(start, end, period, " AND a.PostedById = @p2", false, (day, count) => statistic(name, count, day), accountId);
        }

        public List<AccountActivityStatistic> GetMostActiveAccounts(DateTime start, DateTime end)
        {
            // Ranks accounts by how many activities they posted in the range.
            return accounts("FROM Activity a JOIN Account ac ON ac.AccountId = a.PostedById WHERE " + inRange, start.Date, end.Date.AddDays(1));
        }

        public List<PageActivityStatistic> GetMostActivePages(DateTime start, DateTime end)
        {
            return ranking("SELECT p.Name, COUNT(*) FROM Activity a JOIN Page p ON p.FeedId = a.FeedId WHERE " + inRange + " GROUP BY p.Id",
                reader => new PageActivityStatistic { Name = reader.GetString(0), Count = reader.GetInt32(1) }, start.Date, end.Date.AddDays(1));
        }

        public List<AccountActivityStatistic> GetMostFollowedAccounts()
        {
            // Counts subscribers to each account's feed, leaving out an account subscribed to its
            // own feed. This ranking takes no date range.
            return accounts("FROM Subscription s JOIN Account ac ON ac.FeedId = s.FeedId WHERE s.AccountId <> ac.AccountId");
        }

        public List<AccountActivityStatistic> GetMostLikedAccounts(DateTime start, DateTime end)
        {
            return responses("Like", start, end);
        }

        public List<AccountActivityStatistic> GetMostCommentedAccounts(DateTime start, DateTime end)
        {
            return responses("Comment", start, end);
        }

        public List<Activity> GetMostLikedActivities(DateTime start, DateTime end)
        {
            // Excludes activity types whose name ends in "Related" and ranks by the Likes column.
            return activities("NOT LIKE '%Related'", "Likes", start, end);
        }

        public List<Activity> GetMostCommentedActivities(DateTime start, DateTime end)
        {
            return activities("NOT LIKE '%Related'", "Comments", start, end);
        }

        public List<Activity> GetMostLikedFileShares(DateTime start, DateTime end)
        {
            return activities("= 'ShareFile'", "Likes", start, end);
        }

        public List<Activity> GetMostCommentedFileShares(DateTime start, DateTime end)
        {
            return activities("= 'ShareFile'", "Comments", start, end);
        }

        public List<Activity> GetMostLikedImageShares(DateTime start, DateTime end)
        {
            return activities("= 'ShareImage'", "Likes", start, end);
        }

        public List<Activity> GetMostCommentedImageShares(DateTime start, DateTime end)
        {
            return activities("= 'ShareImage'", "Comments", start, end);
        }

        public List<Activity> GetMostLikedLinkShares(DateTime start, DateTime end)
        {
            return activities("= 'ShareLink'", "Likes", start, end);
        }

        public List<Activity> GetMostCommentedLinkShares(DateTime start, DateTime end)
        {
            return activities("= 'ShareLink'", "Comments", start, end);
        }

        public List<WordStatistic> GetTrendingWords(DateTime start, DateTime end)
        {
            demandAdministrator();
            // Lowercases each text and splits it on runs of characters that are not letters,
            // digits or apostrophes. It keeps words longer than two characters that are not stop
            // words, each tagged with its post's day.
            var words = database.Query("SELECT a.PostedUtc, a.Text FROM Activity a WHERE a.Text IS NOT NULL AND " + inRange,
                reader => new { Day = reader.GetDateTime(0).Date, Text = reader.GetString(1) }, start.Date, end.Date.AddDays(1))
                .SelectMany(post => Regex.Split(post.Text.ToLowerInvariant(), @"[^\p{L}\p{N}']+").Where(word => word.Length > 2 && !stopWords.Contains(" " + word + " "))
                    .Select(word => new WordStatistic { Period = post.Day, Word = word }));
            // Days come out in ascending order. Within a day, words are ordered by how often they
            // occur, with ties broken alphabetically, and the first ten are kept. Each result is
            // the first occurrence of the word, carrying its day and word.
            return words.GroupBy(word => word.Period).OrderBy(day => day.Key)
                .SelectMany(day => day.GroupBy(word => word.Word).OrderByDescending(word => word.Count()).ThenBy(word => word.Key).Take(top).Select(word => word.First()))
                .ToList();
        }

        public List<StorageUsage> GetStorageUsageByDate(DateTime start, DateTime end)
        {
            demandAdministrator();
            // Only an upper bound is applied, because each day reports the running total of
            // everything stored up to it. The constant column marks file versions with 0 and
            // images with 1.
            var shares = database.Query("SELECT CreatedUtc, 0, Size FROM FileVersion WHERE CreatedUtc < @p0 UNION ALL SELECT CreatedUtc, 1, Size FROM Image WHERE CreatedUtc < @p0",
                reader => new { Day = reader.GetDateTime(0).Date, Image = reader.GetInt64(1) == 1, Size = reader.GetInt64(2) }, end.Date.AddDays(1));
            // Sums are in whole kilobytes after integer division: file versions of 3000 and 2000
            // bytes on or before a day give 5000 / 1024 = 4.
            return days(start, end).Select(day => new StorageUsage
                {
                    Period = day,
                    FileSize = shares.Where(share => !share.Image && share.Day <= day).Sum(share => share.Size) / 1024,
                    ImageSize = shares.Where(share => share.Image && share.Day <= day).Sum(share => share.Size) / 1024
                }).ToList();
        }

        private static void demandAdministrator()
        {
            if (!PulseContext.Current.SecurityContext.IsAdministrator)
                throw new HttpException(403, "Forbidden");
        }

        private static IEnumerable<DateTime> days(DateTime start, DateTime end)
        {
            // Yields each date from start to end inclusive, and nothing when end is before start.
            return Enumerable.Range(0, Math.Max(0, (end.Date - start.Date).Days + 1)).Select(day => start.Date.AddDays(day));
        }

        private static List<T> byPeriod<T>(DateTime start, DateTime end, ReportPeriod period, string condition, bool posters, Func<DateTime, int, T> make, params object[] args)
        {
            demandAdministrator();
            // Week buckets are seven-day blocks counted from start.Date, not calendar weeks: a day
            // 9 days after start maps to 9 / 7 * 7 = 7, which is start + 7 days. Month buckets map
            // to the first of the month, which can fall before start.
            Func<DateTime, DateTime> bucket = day => period == ReportPeriod.Day ? day.Date : period == ReportPeriod.Week
                ? start.Date.AddDays((day.Date - start.Date).Days / 7 * 7) : new DateTime(day.Year, day.Month, 1);
            var rows = database.Query("SELECT a.PostedUtc, a.PostedById FROM Activity a WHERE " + inRange + condition,
                reader => new { Period = bucket(reader.GetDateTime(0)), By = reader.GetString(1) }, new object[] { start.Date, end.Date.AddDays(1) }.Concat(args).ToArray());
            // Buckets come from the calendar rather than from the rows, so a period with no
            // activity still appears, with a count of 0.
            return days(start, end).Select(bucket).Distinct()
                .Select(day => make(day, posters ? rows.Where(row => row.Period == day).Select(row => row.By).Distinct().Count() : rows.Count(row => row.Period == day)))
                .ToList();
        }

        private static List<T> ranking<T>(string sql, Func<Mono.Data.Sqlite.SqliteDataReader, T> map, params object[] args)
        {
            demandAdministrator();
            // Orders by the count column descending, with ties broken by the first column, and
            // keeps the top ten.
            return database.Query(sql + " ORDER BY 2 DESC, 1 LIMIT " + top, map, args);
        }

        private static List<AccountActivityStatistic> accounts(string from, params object[] args)
        {
            // A null display name passes through as null; statistic then keeps it as FirstName and
            // sets LastName to "".
            return ranking("SELECT ac.DisplayName, COUNT(*) " + from + " GROUP BY ac.AccountId", reader => statistic(reader[0] as string, reader.GetInt32(1), default(DateTime)), args);
        }

        private static List<AccountActivityStatistic> responses(string type, DateTime start, DateTime end)
        {
            // Credits each like or comment to the account that posted the parent activity. The
            // type is passed third, so it binds to @p2.
            return accounts("FROM Activity a JOIN Activity p ON p.Id = a.ParentId JOIN Account ac ON ac.AccountId = p.PostedById WHERE a.Type = @p2 AND " + inRange,
                start.Date, end.Date.AddDays(1), type);
        }

        private static List<Activity> activities(string typeTest, string countColumn, DateTime start, DateTime end)
        {
            demandAdministrator();
            // Only top-level activities (ParentId IS NULL) with a positive count are eligible.
            // They are ordered by that count, then by newest post, and the top ten are kept.
            return Pulse.Web.Backend.Current.Activities.Cache.ListReportActivities("a.ParentId IS NULL AND a.Type " + typeTest + " AND " + countColumn + " > 0 AND " + inRange,
                countColumn + " DESC, a.PostedUtc DESC LIMIT " + top, start.Date, end.Date.AddDays(1));
        }

        private static AccountActivityStatistic statistic(string name, int count, DateTime period)
        {
            // Splits at the first space only, so "A B C" gives FirstName "A" and LastName "B C". A
            // name without a space becomes FirstName alone.
            var space = (name ?? "").IndexOf(' ');
            return new AccountActivityStatistic { FirstName = space < 0 ? name : name.Substring(0, space), LastName = space < 0 ? "" : name.Substring(space + 1), Count = count, Period = period };
        }
    }
}
