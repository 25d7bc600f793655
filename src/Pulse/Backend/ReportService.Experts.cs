using System;
using System.Collections.Generic;
using System.Linq;

namespace Pulse.Backend
{
    /// <summary>
    /// The experts of a tag.
    /// </summary>
    public partial class ReportService
    {
        /// <summary>
        /// The accounts that post most to the tag or mentioning it, with their number of posts.
        /// </summary>
        public IEnumerable<ExpertiseEntry> GetExpertsByTag(string tag)
        {
            return Pulse.Web.Backend.Current.Database.Query("SELECT a.PostedById, COUNT(*) FROM Activity a JOIN List l ON l.Name = @p0 " +
                "WHERE a.FeedId = l.FeedId OR a.Id IN (SELECT ActivityId FROM Mention WHERE FeedId = l.FeedId) GROUP BY a.PostedById ORDER BY COUNT(*) DESC",
                reader => new KeyValuePair<string, int>(reader.GetString(0), Convert.ToInt32(reader[1])), tag)
                .Select(row => new ExpertiseEntry { User = Pulse.Web.Backend.Current.Accounts.GetAccount(new Guid(row.Key)), Posts = row.Value }).ToList();
        }
    }
}
