namespace Pulse.Backend
{
    /// <summary>
    /// Finding activities by their text.
    /// </summary>
    public partial class ActivityCache
    {
        public object FindActivities(Account account, string keyword)
        {
            return ListActivities("a.Text LIKE @p2", "a.PostedUtc DESC", ActivityFilter.None, 0, pageSize, FeedService.Like(keyword));
        }
    }
}
