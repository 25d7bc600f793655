/*
 * Searches questions and shared files by text among the activities the signed-in account may read,
 * with LIKE patterns built by FeedService.
 */
using System.Linq;

namespace Pulse.Backend
{
    /// <summary>
    /// Finding questions and files among the activities the signed-in account may read.
    /// </summary>
    public partial class ActivityService
    {
        public object FindQuestions(string searchText)
        {
            return Cache.ListActivities("a.Type = 'Question' AND a.Text LIKE @p2", "a.PostedUtc DESC", ActivityFilter.None, 0, 10, FeedService.Like(searchText)).Activities;
        }
        public object FindFiles(string searchText, Account context, out int total, int take, int skip)
        {
            var files = Cache.ListActivities("a.FileName LIKE @p2", "a.FileName", ActivityFilter.Files, 0, -1, FeedService.Like(searchText)).Activities;
            total = files.Count;
            // skip counts pages, not rows: take 10 with skip 2 drops 20 matches and returns
            // matches 21 to 30, while total holds every match.
            return files.Skip(skip * take).Take(take).ToList();
        }
    }
}
