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
    public class FeedService
    {
        private readonly Database database;

        public FeedService(Database database)
        {
            this.database = database;
        }

        public Page GetPage(Guid pageId, bool? x = null) { throw new NotImplementedException(); }
        public Page GetPageByExternalKey(string externalKey) { throw new NotImplementedException(); }
        public Page GetPageByUrl(string url) { throw new NotImplementedException(); }
        public Page GetPageByName(string name) { throw new NotImplementedException(); }
        public IFeed GetFeed(Guid feedId, bool x = true)
        {
            return database.Query("SELECT FeedId, Name, EntityTypeId, Url FROM Feed WHERE FeedId = @p0", reader => new Feed
            {
                FeedId = new Guid((string)reader["FeedId"]),
                Name = reader["Name"] as string,
                EntityTypeId = new Guid((string)reader["EntityTypeId"]),
                Url = reader["Url"] as string
            }, feedId).FirstOrDefault();
        }
        public IHasFeed GetStream(Guid id, AccessLevel accessLevel) { throw new NotImplementedException(); }
        public IHasFeed GetStreamByFeed(IFeed feed) { throw new NotImplementedException(); }
        public IHasFeed GetStreamByFeed(Guid feedId) { throw new NotImplementedException(); }
        public AccessLevel GetFeedAccessLevel(IFeed feed) { throw new NotImplementedException(); }
        public IFeed GetFeedByStream(IHasFeed stream, AccessLevel accessLevel) { throw new NotImplementedException(); }
        public List<FeedViewSummary> ListFeedViews() { throw new NotImplementedException(); }
        public FeedView GetFeedView(Guid viewId) { throw new NotImplementedException(); }
        public bool AccountHasFeedView(Guid accountId, Guid viewId) { throw new NotImplementedException(); }
        public bool FeedViewHasFeed(FeedViewSummary view, IFeedFilter filter) { throw new NotImplementedException(); }
        public ListDetail GetListByName(string name) { throw new NotImplementedException(); }
        public ListDetail CreateOrGetList(string name) { throw new NotImplementedException(); }
        public ListDetail GetList(Guid listId) { throw new NotImplementedException(); }
        public object ListFileSourcesByFeed(IFeed feed) { throw new NotImplementedException(); }
        public object GetTotalBrowsablePageCount(object x, string y) { throw new NotImplementedException(); }
        public bool CanCreatePages() { throw new NotImplementedException(); }
        public bool CanCreateLists() { throw new NotImplementedException(); }
        public object ListPagesWithPermission(Account account = null) { throw new NotImplementedException(); }
        public object ListInvites() { throw new NotImplementedException(); }
        public EntityType GetEntityType(Guid entityTypeId) { throw new NotImplementedException(); }
        public EntityType GetEntityType(IFeed feed) { throw new NotImplementedException(); }
        public EntityType GetEntityTypeByCode(string code) { throw new NotImplementedException(); }
        public bool IsFollowing(PageSummary page) { throw new NotImplementedException(); }
        public bool IsNotificationEnabled(IHasFeed stream) { throw new NotImplementedException(); }
        public bool IsFavorite(IHasFeed stream) { throw new NotImplementedException(); }
        public bool CanInvite(PageSummary page) { throw new NotImplementedException(); }
        public bool CanAccess(AccessLevel accessLevel, IHasFeed stream, bool overrideSystemSecurity = false) { throw new NotImplementedException(); }
        public bool CanAccess(AccessLevel accessLevel, IFeedFilter filter) { throw new NotImplementedException(); }
        public IFeedFilter GetPrimaryAccountFeedFilter(Account account) { throw new NotImplementedException(); }
        public IFeedFilter GetPrimaryPageFeedFilter(PageSummary page) { throw new NotImplementedException(); }
        public IFeedFilter GetPrimaryFeedFilter(IFeed feed) { throw new NotImplementedException(); }
        public IFeedFilter GetFeedFilterByStream(IHasFeed stream, AccessLevel accessLevel) { throw new NotImplementedException(); }
        public IFeedFilter GetFeedFilter(IFeed feed, FeedType feedType) { throw new NotImplementedException(); }
        public IFeed GetParentFeed(Guid feedId) { throw new NotImplementedException(); }
        public object GetFeedSource(Guid feedFilterId) { throw new NotImplementedException(); }
        public Dictionary<EntityType, int> CountStreamChildren(IHasFeed stream) { throw new NotImplementedException(); }
        public object ListTopChildren(IHasFeed stream, EntityType child, int count) { throw new NotImplementedException(); }
        public TreeNode<ListSummary> GetTreeNode(ListSummary list, bool x) { throw new NotImplementedException(); }
        public IEnumerable<TreeNode<ListSummary>> GetTreeNodes(IHasFeed stream) { throw new NotImplementedException(); }
        public object ListListExpertiseByAccount(Guid accountId) { throw new NotImplementedException(); }
        public Conversation GetConversation(Guid conversationId) { throw new NotImplementedException(); }
        public IEnumerable<DirectMessage> ListDirectMessages(Guid conversationId) { throw new NotImplementedException(); }
        public void UpdateLastReadMessage(Conversation conversation, long sequence) { throw new NotImplementedException(); }
        public IEnumerable<Conversation> ListConversations(bool x) { throw new NotImplementedException(); }
        public DomainSecurity GetDomainSecurity(IFeed feed) { throw new NotImplementedException(); }
        public Access GetStreamAccess(IHasFeed stream) { throw new NotImplementedException(); }
        public bool IsPublic(Account account) { throw new NotImplementedException(); }
        public bool IsPublic(IFeedFilter filter) { throw new NotImplementedException(); }
        public bool IsSystemFeed(Guid feedId) { throw new NotImplementedException(); }
        public object GetListParent(ListSummary list) { throw new NotImplementedException(); }
        public object ListListChildren(ListSummary list) { throw new NotImplementedException(); }
        public void CreateOrUpdatePageForUrl(Account parent, string url, string title, string description, string externalKey, EntityType entityType, bool isProxied) { throw new NotImplementedException(); }
        public Guid CreateImage(byte[] data) { throw new NotImplementedException(); }
        public Guid CreateFile(Stream stream, string fileName, string contentType) { throw new NotImplementedException(); }
        public Guid CreateVideo(Stream stream, string fileName, string contentType) { throw new NotImplementedException(); }
        public VideoRow GetVideo(Guid videoId, long? start, long? end, object x) { throw new NotImplementedException(); }
        public System.Drawing.Bitmap GetImage(Guid streamId, Guid imageId) { throw new NotImplementedException(); }
        public void SetAccountAvatar(System.Drawing.Bitmap image, Guid streamId) { throw new NotImplementedException(); }
        public void SetPageAvatar(System.Drawing.Bitmap image, Guid streamId) { throw new NotImplementedException(); }
        public void SetListAvatar(System.Drawing.Bitmap image, Guid streamId) { throw new NotImplementedException(); }
        public FileCdnInfo GetFileCdnInfo(Guid fileId) { throw new NotImplementedException(); }
        public IEnumerable<FileVersionRecord> ListFileVersionsByfileId(Guid fileId) { throw new NotImplementedException(); }
        public FollowerStats GetPageFollowerStats(Guid pageId) { throw new NotImplementedException(); }
        public ListFollowerStats GetListFollowerStats(Guid listId) { throw new NotImplementedException(); }
        public List<SuggestedFeed> ListNewSuggestedFeed() { throw new NotImplementedException(); }
        public SuggestedFeed GetSuggestedFeed(Guid id) { throw new NotImplementedException(); }
        public void MarkSuggestedFeedAsRead(Guid suggestedFeedId, Guid accountId) { throw new NotImplementedException(); }
        public List<UserAccount> ListUserFollowingForAccount(Guid accountId) { throw new NotImplementedException(); }
        public List<PageSummary> ListPageFollowingForAccount(Guid accountId, bool x, bool y = false) { throw new NotImplementedException(); }
        public List<ListSummary> ListListFollowingForAccount(Guid accountId) { throw new NotImplementedException(); }
        public List<PageSummary> FindPages(string searchText, Account context, out int total, int take, int skip, EntityListViewType viewType = EntityListViewType.New) { throw new NotImplementedException(); }
        public List<ListSummary> FindLists(string searchText, out int total, Guid? accountId = null, int take = 10, int skip = 0) { throw new NotImplementedException(); }
        public List<ListSummary> ListLists(out int total, EntityListViewType viewType, int take, int skip) { throw new NotImplementedException(); }
        public List<Subscription> ListMySubscriptions() { throw new NotImplementedException(); }
        public object ListListFollowersForPhrase(string phrase) { throw new NotImplementedException(); }
        public List<ListSummary> ListListFollowersForAccount(Account account) { throw new NotImplementedException(); }
        public List<ListSummary> ListListFollowersForPage(Guid pageId) { throw new NotImplementedException(); }
        public List<ListSummary> ListListFollowersForPage(PageSummary page) { throw new NotImplementedException(); }
        public object ListUserFollowersForAccount(Account account) { throw new NotImplementedException(); }
        public object ListUserFollowersForPage(PageSummary page) { throw new NotImplementedException(); }
        public object ListUserFollowersForList(ListSummary list) { throw new NotImplementedException(); }
        public bool HasSearchSubscription(string phrase) { throw new NotImplementedException(); }
        public object ListSearchSubscriptions(Guid accountId) { throw new NotImplementedException(); }
        public object GetListListsByActivityId(Guid activityId) { throw new NotImplementedException(); }
        public object GetListSummaryByName(string name) { throw new NotImplementedException(); }
        public object GetListSummaryExpertiseByAccount(Guid accountId) { throw new NotImplementedException(); }
    }
}
