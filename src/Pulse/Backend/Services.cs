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
    public class AccountService
    {
        public string GetHostSiteUrl()
        {
            return Pulse.Web.Backend.Current.Settings.GetSettings().HostSiteUrl;
        }

        public IEnumerable<ExternalSystemLink> ListExternalSystemLinksForAccount(Guid accountId) { throw new NotImplementedException(); }
        public IEnumerable<ExternalSystemLink> ListExternalSystemLinksForAccount(Account account) { throw new NotImplementedException(); }
        public Account GetAccount(Guid id, bool? x = null) { throw new NotImplementedException(); }
        public Account GetAccountByFeed(Guid feedId) { throw new NotImplementedException(); }
        public Account GetAccountByLogin(string userName) { throw new NotImplementedException(); }
        public Account GetAccountByInviteCode(string code) { throw new NotImplementedException(); }
        public Account GetLinkedAccount(string externalSystem, string key, Guid authenticationProviderId) { throw new NotImplementedException(); }
        public void SendResetPasswordEmail(Account account) { throw new NotImplementedException(); }
        public void UpdateInternalLogin(string userName, string password) { throw new NotImplementedException(); }
        public bool IsInvitePending(UserAccount account) { throw new NotImplementedException(); }
        public bool CanViewPublicContent(Account account) { throw new NotImplementedException(); }
        public bool CanViewPublicContent(Guid accountId) { throw new NotImplementedException(); }
        public bool CanCreateSystems() { throw new NotImplementedException(); }
        public object ListAccountSuggestions() { throw new NotImplementedException(); }
        public object ListAccountSuggestionsForList(Guid listId) { throw new NotImplementedException(); }
        public object ListAccountSuggestionsForQuestions() { throw new NotImplementedException(); }
        public object ListListSuggestionsForQuestions() { throw new NotImplementedException(); }
        public object GetBadgesAwarded(Account account) { throw new NotImplementedException(); }
        public object GetOrgChart(Account account) { throw new NotImplementedException(); }
        public Group GetGroup(Guid groupId) { throw new NotImplementedException(); }
        public IEnumerable<Group> ListGroups() { throw new NotImplementedException(); }
        public object GetMyNotificationSetting() { throw new NotImplementedException(); }
        public bool AccountIsSyncronized(Account account) { throw new NotImplementedException(); }
        public System.Security.Cryptography.X509Certificates.X509Certificate2 GetSystemCertificate(SystemAccount account) { throw new NotImplementedException(); }
        public System.Security.Cryptography.X509Certificates.X509Certificate2 GetRootCertificate() { throw new NotImplementedException(); }
        public void ImportUsers(CsvData userData, bool sendInvite, string message) { throw new NotImplementedException(); }
        public bool SyncEnabled { get; set; }
        public TimeSpan SyncTaskPeriod { get; set; }
        public List<UserAccount> FindUsers(string searchText, out int total, bool a, bool? b = null, bool c = false, int take = 10, int skip = 0) { throw new NotImplementedException(); }
        public List<UserAccount> ListUsers(out int total, EntityListViewType viewType, bool a, bool b, bool c, int take, int skip) { throw new NotImplementedException(); }
        public List<SystemAccount> FindSystems(string searchText, out int total, int take = 10, int skip = 0) { throw new NotImplementedException(); }
        public List<SystemAccount> ListSystems(out int total, EntityListViewType viewType, int take, int skip) { throw new NotImplementedException(); }
        public FollowerStats GetAccountFollowerStats(Guid accountId, bool x) { throw new NotImplementedException(); }
    }

    public class FeedService
    {
        public Page GetPage(Guid pageId, bool? x = null) { throw new NotImplementedException(); }
        public Page GetPageByExternalKey(string externalKey) { throw new NotImplementedException(); }
        public Page GetPageByUrl(string url) { throw new NotImplementedException(); }
        public Page GetPageByName(string name) { throw new NotImplementedException(); }
        public IFeed GetFeed(Guid feedId, bool x = true) { throw new NotImplementedException(); }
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

    public class ActivityService
    {
        public ActivityCache Cache { get; set; }
        public void ClearNotification(Guid notificationId, bool x) { throw new NotImplementedException(); }
        public Activity GetActivityFull(Guid activityId) { throw new NotImplementedException(); }
        public void UpdateFile(Guid fileId, Guid activityId, string fileName, string contentType, Stream stream) { throw new NotImplementedException(); }
        public object GetTimeline(DateTime start, DateTime end) { throw new NotImplementedException(); }
        public NotificationSet ListPreviousNotifications(NotificationFilter filter, string previousKey, int pageSize) { throw new NotImplementedException(); }
        public NotificationSet ListRecentNotifications(NotificationFilter filter, string sinceKey = null, int pageSize = 20) { throw new NotImplementedException(); }
        public long GetUnreadNotificationCount() { throw new NotImplementedException(); }
        public bool HasNewNotifications(string sinceKey) { throw new NotImplementedException(); }
        public long CountNewActivitiesFromFeedView(Guid viewId, string sinceKey, ActivityFilter filter) { throw new NotImplementedException(); }
        public long CountNewActivitiesFromSubscriptions(Account account, string sinceKey, ActivityFilter filter) { throw new NotImplementedException(); }
        public long CountNewActivitiesForStream(ListSummary list, string sinceKey, ActivityFilter filter) { throw new NotImplementedException(); }
        public long CountNewActivitiesForFeedFilter(IFeedFilter filter, string sinceKey, ActivityFilter activityFilter) { throw new NotImplementedException(); }
        public long CountNewAccountActivitiesFromMentions(Guid streamId, string sinceKey, ActivityFilter filter) { throw new NotImplementedException(); }
        public object FindQuestions(string searchText) { throw new NotImplementedException(); }
        public object FindFiles(string searchText, Account context, out int total, int take, int skip) { throw new NotImplementedException(); }
    }

    public class ActivityCache
    {
        public Activity GetActivity(Guid activityId) { throw new NotImplementedException(); }
        public object FindActivities(Account account, string keyword) { throw new NotImplementedException(); }
        public ActivitySet ListActivitiesFromFeedView(FeedView view, ActivityFilter filter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
        public ActivitySet ListMyActivitiesFromSubscriptions(ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
        public ActivitySet ListFeedActivities(IFeedFilter feedFilter, ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
        public ActivitySet ListActivitiesFromTopNews() { throw new NotImplementedException(); }
        public ActivitySet ListActivitiesFromMentions(Account account, ActivityFilter filter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
        public ActivitySet ListActivitiesByAuthor(Account account, ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
        public ActivitySet ListListActivities(ListSummary list, ActivityFilter filter, QuestionsActivityView questionFilter, TaskFilter taskFilter, int skip) { throw new NotImplementedException(); }
    }

    public class AccessService
    {
        public ClientApp GetClient(Guid clientId) { throw new NotImplementedException(); }
        public object ListClientApps() { throw new NotImplementedException(); }
    }

    public class ReportService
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
        public IEnumerable<ExpertiseEntry> GetExpertsByTag(string tag) { throw new NotImplementedException(); }
    }

    public class NotificationService
    {
        public void SendActivityNotification(NotificationType type, Account account, Activity activity) { throw new NotImplementedException(); }
        public object ListUnreadNotificationsByClient() { throw new NotImplementedException(); }
    }

    public class FileService
    {
        public File Get(Guid fileId, bool x) { throw new NotImplementedException(); }
        public object ListFileVersions(Guid fileId) { throw new NotImplementedException(); }
    }

    public class LogService
    {
        public object FindLogEntries(int pageLength, int? page, string phrase, int? eventType) { throw new NotImplementedException(); }
    }

    public class NotificationEmailConfig
    {
        public bool PageCanHaveAddress { get; set; }
        public string PageAddressPrefix { get; set; }
        public string PageAddressSuffix { get; set; }
        public System.Net.Mail.MailAddress GetPageAddress(string emailAddress) { throw new NotImplementedException(); }
    }

    public class CdnConfig
    {
        public string Id { get; set; }
        public bool Disabled { get; set; }
        public bool ForDocument { get; set; }
    }

    public class OpenIdRedirector
    {
        public void Redirect(System.Web.HttpContext context, string returnUrl) { throw new NotImplementedException(); }
        public bool ProcessAuthenticationResponse(System.Web.HttpContext context, out UserInfo info) { throw new NotImplementedException(); }
    }

    public class ExternalSystemLink
    {
        public string ExternalSystem { get; set; }
        public string Key { get; set; }
    }

    public class Subscription
    {
        public Guid FeedId { get; set; }
    }

    public class SuggestedFeed
    {
        public Guid Id { get; set; }
        public List<IFeedFilter> Feeds { get; set; }
    }

    public class ExpertiseEntry
    {
        public object User { get; set; }
    }

    public class ClientApp
    {
        public string Name { get; set; }
    }

    public class DirectMessage
    {
        public long Sequence { get; set; }
    }

    public class FeedView : FeedViewSummary
    {
        public List<FeedViewItem> Feeds { get; set; }
    }

    public class FeedViewItem
    {
        public Guid FeedId { get; set; }
        public string Name { get; set; }
    }

    public class FileCdnInfo
    {
        public Guid? CdnId { get; set; }
    }

    public class FileVersionRecord
    {
        public int Version { get; set; }
        public object FileProcesingStatus { get; set; }
        public string ProcessingStatusText { get; set; }
    }
}
