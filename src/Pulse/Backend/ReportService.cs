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
    public partial class ReportService
    {
        public List<UserCountStatistic> GetUserCountByDate(DateTime start, DateTime end, ReportPeriod period) { throw new NotImplementedException(); }
        public List<SystemActivityStatistic> GetSystemActivityByDate(DateTime start, DateTime end, ReportPeriod period) { throw new NotImplementedException(); }
        public List<AccountActivityStatistic> GetAccountActivityByDate(Guid accountId, DateTime start, DateTime end, ReportPeriod period) { throw new NotImplementedException(); }
        public List<AccountActivityStatistic> GetMostActiveAccounts(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<PageActivityStatistic> GetMostActivePages(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<AccountActivityStatistic> GetMostFollowedAccounts() { throw new NotImplementedException(); }
        public List<AccountActivityStatistic> GetMostLikedAccounts(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<AccountActivityStatistic> GetMostCommentedAccounts(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<Activity> GetMostLikedActivities(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<Activity> GetMostCommentedActivities(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<Activity> GetMostLikedFileShares(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<Activity> GetMostCommentedFileShares(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<Activity> GetMostLikedImageShares(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<Activity> GetMostCommentedImageShares(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<Activity> GetMostLikedLinkShares(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<Activity> GetMostCommentedLinkShares(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<WordStatistic> GetTrendingWords(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public List<StorageUsage> GetStorageUsageByDate(DateTime start, DateTime end) { throw new NotImplementedException(); }
    }
}
