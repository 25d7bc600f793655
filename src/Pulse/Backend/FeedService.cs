/*
 * Reads and creates pages, tags and feeds in the SQLite database, and decides the signed-in
 * account's access level on each feed. Most lookups add a WHERE clause to a fixed column list and
 * pass it to a shared reader, which turns each row into an object and returns the first row or
 * null. Access checks are built from SQL fragments over FeedAccess. In these, a lower level number
 * is a better level, so "<=" means the given level or better. Pages and tags are created as Feed,
 * Page or List, and FeedAccess rows, in that order. The new rows reuse the feed id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nordetra;
using Nordetra.Security;
using Nordetra.Identity.Synchronization;
using Pulse.Data;
using Pulse.Import;
using Mono.Data.Sqlite;

namespace Pulse.Backend
{
    public partial class FeedService
    {
        /// <summary>
        /// Ends in a space so that callers can append a "WHERE ..." clause directly. findPages
        /// reads these columns by name.
        /// </summary>
        private const string pageColumns = "SELECT Id, FeedId, Name, IsBrowsable, EmailAddress FROM Page ";
        /// <summary>
        /// readList reads these three columns. The trailing space lets a clause follow directly.
        /// </summary>
        private const string listColumns = "SELECT Id, FeedId, Name FROM List ";
        private readonly Database database;

        public FeedService(Database database)
        {
            this.database = database;
        }

        /// <summary>
        /// SQL: the FeedAccess rows of the account in parameter @p{accountParameter}, given to itself, to all users or to its groups.
        /// </summary>
        internal static string AccessOf(int accountParameter)
        {
            // The account id is a parameter that is used twice, while the all-users id is
            // formatted in as a quoted literal. For example, AccessOf(0) matches rows given to
            // @p0, to all users, or to any group that has @p0 as a member.
            return string.Format("(PrincipalId IN (@p{0}, '{1}') OR PrincipalId IN (SELECT GroupId FROM GroupMember WHERE AccountId = @p{0}))", accountParameter, DatabaseConstants.GroupIds.AllUsers);
        }

        /// <summary>
        /// SQL: the feeds that the account in parameter @p{accountParameter} reaches at the level or better.
        /// </summary>
        internal static string ReachableFeeds(int accountParameter, AccessLevel level)
        {
            // The level is written into the SQL as its number. Because lower numbers are better,
            // "<=" keeps the level asked for and every better one.
            return "SELECT FeedId FROM FeedAccess WHERE AccessLevel <= " + (int)level + " AND " + AccessOf(accountParameter);
        }

        public Page GetPage(Guid pageId, bool? x = null)
        {
            // Returns null when no page has the id.
            return findPage("WHERE Id = @p0", pageId);
        }
        public Page GetPageByExternalKey(string externalKey)
        {
            return findPage("WHERE ExternalKey = @p0", externalKey);
        }
        public Page GetPageByUrl(string url)
        {
            return findPage("WHERE FeedId IN (SELECT FeedId FROM Feed WHERE Url = @p0)", url);
        }
        public Page GetPageByName(string name)
        {
            // NOCASE in SQLite folds ASCII letters only, so "Sales" finds "sales" but other
            // letters must match exactly.
            return findPage("WHERE Name = @p0 COLLATE NOCASE", name);
        }
        public IFeed GetFeed(Guid feedId, bool x = true)
        {
            // Returns null when the feed does not exist. The ids are stored as text, and Name and
            // Url may be null.
            return database.Query("SELECT FeedId, Name, EntityTypeId, Url FROM Feed WHERE FeedId = @p0", reader => new Feed
            {
                FeedId = new Guid((string)reader["FeedId"]),
                Name = reader["Name"] as string,
                EntityTypeId = new Guid((string)reader["EntityTypeId"]),
                Url = reader["Url"] as string
            }, feedId).FirstOrDefault();
        }
        public IHasFeed GetStream(Guid id, AccessLevel accessLevel)
        {
            // The same id is tried as an account, then a page, then a tag, and the first hit wins.
            // The cast types the ?? chain as IHasFeed.
            var stream = Pulse.Web.Backend.Current.Accounts.GetAccount(id) ?? (IHasFeed)GetPage(id) ?? GetList(id);
            if (stream == null)
                throw new NotFoundPulseException();
            return stream;
        }
        public IHasFeed GetStreamByFeed(IFeed feed)
        {
            if (feed == null)
                throw new Nordetra.Data.ItemNotFoundException("No feed");
            // User and system feeds belong to accounts, and tag feeds belong to List rows. Any
            // other type is looked up as a page.
            if (feed.EntityTypeId == DatabaseConstants.EntityTypes.User || feed.EntityTypeId == DatabaseConstants.EntityTypes.System)
                return Pulse.Web.Backend.Current.Accounts.GetAccountByFeed(feed.FeedId);
            if (feed.EntityTypeId == DatabaseConstants.EntityTypes.Tag)
                return findList("WHERE FeedId = @p0", feed.FeedId);
            // A feed without a Page row is returned as the stream itself.
            return findPage("WHERE FeedId = @p0", feed.FeedId) ?? (IHasFeed)feed;
        }
        public IHasFeed GetStreamByFeed(Guid feedId)
        {
            return GetStreamByFeed(GetFeed(feedId));
        }
        /// <summary>
        /// The signed-in account's level on the feed: Administer on its own feed, else the best level given to it, to all users or
        /// to its groups; NoAccess when none.
        /// </summary>
        public AccessLevel GetFeedAccessLevel(IFeed feed)
        {
            var security = PulseContext.Current.SecurityContext;
            // Anonymous callers are rejected first, so the query below runs only with an account.
            if (security.IsAnonymous)
                return AccessLevel.NoAccess;
            if (security.Is(feed))
                return AccessLevel.Administer;
            // AccessOf(0) binds @p0 to the account and @p1 to the feed. MIN picks the best level
            // among the matching rows. For example, a group row at 3 and a direct row at 1 give 1.
            var level = database.Scalar("SELECT MIN(AccessLevel) FROM FeedAccess WHERE FeedId = @p1 AND " + AccessOf(0), security.Account.Id, feed.FeedId);
            // A null result, when no row matches, becomes NoAccess.
            return level == null ? AccessLevel.NoAccess : (AccessLevel)Convert.ToInt32(level);
        }
        public IFeed GetFeedByStream(IHasFeed stream, AccessLevel accessLevel)
        {
            return GetFeed(stream.FeedId);
        }
        public List<FeedViewSummary> ListFeedViews()
        {
            // Only the signed-in account's views are listed, by name.
            return database.Query("SELECT Id, Name, Type FROM FeedView WHERE AccountId = @p0 ORDER BY Name",
                reader => readFeedView(reader, new FeedViewSummary()), PulseContext.Current.SecurityContext.Account.Id);
        }
        public FeedView GetFeedView(Guid viewId)
        {
            // The view itself is read first. Its feeds are filled in only when the view exists, so
            // a missing id returns null without a second query.
            var view = database.Query("SELECT Id, Name, Type FROM FeedView WHERE Id = @p0", reader => readFeedView(reader, new FeedView()), viewId).FirstOrDefault();
            if (view != null)
            {
                view.Feeds = database.Query("SELECT f.FeedId, f.Name FROM FeedViewFeed v JOIN Feed f ON f.FeedId = v.FeedId WHERE v.FeedViewId = @p0 ORDER BY f.Name",
                    reader => new FeedViewItem { FeedId = new Guid((string)reader["FeedId"]), Name = reader["Name"] as string }, viewId);
            }
            return view;
        }
        public bool AccountHasFeedView(Guid accountId, Guid viewId)
        {
            return database.Scalar("SELECT 1 FROM FeedView WHERE AccountId = @p0 AND Id = @p1", accountId, viewId) != null;
        }
        public bool FeedViewHasFeed(FeedViewSummary view, IFeedFilter filter)
        {
            return database.Scalar("SELECT 1 FROM FeedViewFeed WHERE FeedViewId = @p0 AND FeedId = @p1", view.Id, filter.FeedId) != null;
        }
        public ListDetail GetListByName(string name)
        {
            return findList("WHERE Name = @p0", name);
        }
        /// <summary>
        /// The tag of that name; a new one is open to all users.
        /// </summary>
        public ListDetail CreateOrGetList(string name)
        {
            // An existing tag of that name is returned unchanged, with no rows added.
            var list = GetListByName(name);
            if (list != null)
                return list;
            var feedId = Guid.NewGuid();
            // The Feed row comes first, because the List and FeedAccess rows reuse its id.
            database.Execute("INSERT INTO Feed (FeedId, Name, EntityTypeId) VALUES (@p0, @p1, @p2)", feedId, name, DatabaseConstants.EntityTypes.Tag);
            database.Execute("INSERT INTO List (Id, FeedId, Name) VALUES (@p0, @p1, @p2)", Guid.NewGuid(), feedId, name);
            // All users get Contribute on the new tag's feed.
            database.Execute("INSERT INTO FeedAccess (FeedId, PrincipalId, AccessLevel) VALUES (@p0, @p1, @p2)", feedId, DatabaseConstants.GroupIds.AllUsers, (int)AccessLevel.Contribute);
            // The tag is read back by name, so the caller gets it as the database stored it.
            return GetListByName(name);
        }
        public ListDetail GetList(Guid listId)
        {
            return withMembers(findList("WHERE Id = @p0", listId));
        }
        public object ListFileSourcesByFeed(IFeed feed)
        {
            return database.Query("SELECT Name, Url FROM FileSource WHERE FeedId = @p0 ORDER BY Name",
                reader => new FileSource { Name = (string)reader["Name"], Url = (string)reader["Url"] }, feed.FeedId);
        }
        /// <summary>
        /// The pages that the account (else the signed-in one) may contribute to.
        /// </summary>
        public object ListPagesWithPermission(Account account = null)
        {
            // ReachableFeeds(0, ...) binds @p0 to the account, so this lists pages where the
            // account has Contribute or better.
            return findPages("WHERE FeedId IN (" + ReachableFeeds(0, AccessLevel.Contribute) + ") ORDER BY Name", (account ?? PulseContext.Current.SecurityContext.Account).Id);
        }
        public object ListInvites()
        {
            return findPages("WHERE FeedId IN (SELECT FeedId FROM Invite WHERE AccountId = @p0) ORDER BY Name", PulseContext.Current.SecurityContext.Account.Id);
        }
        public EntityType GetEntityType(Guid entityTypeId)
        {
            return findEntityType("Id = @p0", entityTypeId);
        }
        public EntityType GetEntityType(IFeed feed)
        {
            return GetEntityType(feed.EntityTypeId);
        }
        public EntityType GetEntityTypeByCode(string code)
        {
            return findEntityType("Code = @p0", code);
        }
        public bool IsFollowing(PageSummary page)
        {
            // The query selects the literal 1, so any non-null result means the account has a
            // subscription row for the page.
            return subscription("1", page) != null;
        }
        public bool IsNotificationEnabled(IHasFeed stream)
        {
            // Without a subscription row the scalar is null, which Convert.ToBoolean turns into
            // false.
            return Convert.ToBoolean(subscription("Notify", stream));
        }
        public bool IsFavorite(IHasFeed stream)
        {
            return Convert.ToBoolean(subscription("Favorite", stream));
        }
        public bool CanInvite(PageSummary page)
        {
            return CanAccess(AccessLevel.Contribute, page);
        }
        /// <summary>
        /// Whether the signed-in account has the level or better on the stream; overrideSystemSecurity lets an administrator through.
        /// </summary>
        public bool CanAccess(AccessLevel accessLevel, IHasFeed stream, bool overrideSystemSecurity = false)
        {
            // An administrator passes at once when overrideSystemSecurity is set. Otherwise the
            // feed is reloaded by id and its level compared, lower being better.
            return (overrideSystemSecurity && PulseContext.Current.SecurityContext.IsAdministrator) || GetFeedAccessLevel(GetFeed(stream.FeedId)) <= accessLevel;
        }
        public bool CanAccess(AccessLevel accessLevel, IFeedFilter filter)
        {
            return GetFeedAccessLevel(GetFeed(filter.FeedId)) <= accessLevel;
        }
        public IFeedFilter GetPrimaryAccountFeedFilter(Account account)
        {
            return feedFilter(account.FeedId, FeedType.Primary);
        }
        public IFeedFilter GetPrimaryPageFeedFilter(PageSummary page)
        {
            return feedFilter(page.FeedId, FeedType.Primary);
        }
        public IFeedFilter GetPrimaryFeedFilter(IFeed feed)
        {
            return feedFilter(feed.FeedId, FeedType.Primary);
        }
        public IFeedFilter GetFeedFilterByStream(IHasFeed stream, AccessLevel accessLevel)
        {
            return feedFilter(stream.FeedId, FeedType.Primary);
        }
        public IFeedFilter GetFeedFilter(IFeed feed, FeedType feedType)
        {
            return feedFilter(feed.FeedId, feedType);
        }
        public IFeed GetParentFeed(Guid feedId)
        {
            // Null when the feed has no Page row or the page has no parent.
            var parentFeedId = database.Scalar("SELECT ParentFeedId FROM Page WHERE FeedId = @p0", feedId) as string;
            return parentFeedId == null ? null : GetFeed(new Guid(parentFeedId));
        }
        /// <summary>
        /// The number of pages under the stream, by entity type.
        /// </summary>
        public Dictionary<EntityType, int> CountStreamChildren(IHasFeed stream)
        {
            // Pages directly under the stream are grouped by entity type. Each group's type id is
            // then loaded as an EntityType, one query per group, to build the dictionary key.
            return database.Query("SELECT f.EntityTypeId, COUNT(*) AS Children FROM Page p JOIN Feed f ON f.FeedId = p.FeedId WHERE p.ParentFeedId = @p0 GROUP BY f.EntityTypeId",
                reader => new KeyValuePair<Guid, int>(new Guid((string)reader["EntityTypeId"]), Convert.ToInt32(reader["Children"])), stream.FeedId)
                .ToDictionary(child => GetEntityType(child.Key), child => child.Value);
        }
        /// <summary>
        /// The pages of the entity type under the stream with the most activities.
        /// </summary>
        public object ListTopChildren(IHasFeed stream, EntityType child, int count)
        {
            // The row limit is bound as @p2. Pages are ranked by how many activities their feed
            // holds.
            return findPages("WHERE ParentFeedId = @p0 AND FeedId IN (SELECT FeedId FROM Feed WHERE EntityTypeId = @p1) ORDER BY (SELECT COUNT(*) FROM Activity a WHERE a.FeedId = Page.FeedId) DESC LIMIT @p2",
                stream.FeedId, child.Id, count);
        }
        /// <summary>
        /// The tag's node, under the nodes of its parents; withChildren adds the tags below it.
        /// </summary>
        public TreeNode<ListSummary> GetTreeNode(ListSummary list, bool withChildren)
        {
            // The node is built first, with its subtree when asked. The loop then climbs toward
            // the root.
            var node = listNode(list, withChildren);
            // Each step moves up to the parent just linked. For tag C under B under A, the steps
            // link C to B, then B to A, then find no parent above A and stop. The node for the
            // given tag is returned, not the root.
            for (var current = node; current != null; current = current.Parent)
            {
                ListSummary parent = findList("WHERE Id = (SELECT ParentId FROM List WHERE Id = @p0)", current.Value.Id);
                if (parent != null)
                {
                    current.Parent = new TreeNode<ListSummary>(parent);
                    current.Parent.Children.Add(current);
                }
            }
            return node;
        }
        /// <summary>
        /// The tags that the account's activities mention most.
        /// </summary>
        public object ListListExpertiseByAccount(Guid accountId)
        {
            // Takes the five feeds that the account's activities mention most often, then reads
            // the tags on those feeds.
            return database.Query(listColumns + "WHERE FeedId IN (SELECT m.FeedId FROM Mention m JOIN Activity a ON a.Id = m.ActivityId WHERE a.PostedById = @p0 GROUP BY m.FeedId ORDER BY COUNT(*) DESC LIMIT 5)",
                readList, accountId);
        }
        /// <summary>
        /// The page of the external key (else of the URL) gets the title, description and URL; a new one is placed under the
        /// parent account, with the parent's access.
        /// </summary>
        public void CreateOrUpdatePageForUrl(Account parent, string url, string title, string description, string externalKey, EntityType entityType, bool isProxied)
        {
            // A non-blank external key is tried first, and the URL only when the key finds
            // nothing.
            var page = (string.IsNullOrWhiteSpace(externalKey) ? null : GetPageByExternalKey(externalKey)) ?? GetPageByUrl(url);
            if (page == null)
            {
                var feedId = Guid.NewGuid();
                // A missing title falls back to the URL, and a missing entity type falls back to
                // Custom.
                database.Execute("INSERT INTO Feed (FeedId, Name, EntityTypeId, Url) VALUES (@p0, @p1, @p2, @p3)",
                    feedId, title ?? url, entityType == null ? DatabaseConstants.EntityTypes.Custom : entityType.Id, url);
                database.Execute("INSERT INTO Page (Id, FeedId, ParentFeedId, Name, Description, ExternalKey) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                    Guid.NewGuid(), feedId, parent.FeedId, title ?? url, description, externalKey);
                // The new page's feed gets a copy of every access row on the parent's feed.
                database.Execute("INSERT INTO FeedAccess (FeedId, PrincipalId, AccessLevel) SELECT @p0, PrincipalId, AccessLevel FROM FeedAccess WHERE FeedId = @p1",
                    feedId, parent.FeedId);
            }
            else
            {
                // The feed's name and URL are updated along with the page row.
                database.Execute("UPDATE Feed SET Name = @p1, Url = @p2 WHERE FeedId = @p0", page.FeedId, title ?? url, url);
                // The external key is overwritten with the value given, including an empty one.
                database.Execute("UPDATE Page SET Name = @p1, Description = @p2, ExternalKey = @p3 WHERE Id = @p0", page.Id, title ?? url, description, externalKey);
            }
        }

        /// <summary>
        /// Returns the first matching page, or null when none matches.
        /// </summary>
        private Page findPage(string clause, params object[] args)
        {
            return findPages(clause, args).FirstOrDefault();
        }

        /// <summary>
        /// The clause may carry WHERE, ORDER BY and LIMIT. Name must be non-null, while
        /// EmailAddress may be null.
        /// </summary>
        private List<Page> findPages(string clause, params object[] args)
        {
            return database.Query(pageColumns + clause, reader => new Page
            {
                Id = new Guid((string)reader["Id"]),
                FeedId = new Guid((string)reader["FeedId"]),
                Name = (string)reader["Name"],
                IsBrowsable = Convert.ToBoolean(reader["IsBrowsable"]),
                EmailAddress = reader["EmailAddress"] as string
            }, args);
        }

        private ListDetail findList(string clause, params object[] args)
        {
            return database.Query(listColumns + clause, readList, args).FirstOrDefault();
        }

        /// <summary>
        /// Builds a ListDetail, so one reader serves callers that want ListSummary and those that
        /// want ListDetail.
        /// </summary>
        private static ListDetail readList(SqliteDataReader reader)
        {
            return new ListDetail { Id = new Guid((string)reader["Id"]), FeedId = new Guid((string)reader["FeedId"]), Name = (string)reader["Name"] };
        }

        /// <summary>
        /// Builds the tree depth first. Children are ordered by name, and each child's subtree is
        /// complete before the child is linked to its parent.
        /// </summary>
        private TreeNode<ListSummary> listNode(ListSummary list, bool withChildren)
        {
            var node = new TreeNode<ListSummary>(list);
            if (withChildren)
            {
                foreach (var child in database.Query(listColumns + "WHERE ParentId = @p0 ORDER BY Name", readList, list.Id))
                {
                    var childNode = listNode(child, true);
                    childNode.Parent = node;
                    node.Children.Add(childNode);
                }
            }
            return node;
        }

        private EntityType findEntityType(string where, params object[] args)
        {
            return database.Query("SELECT Id, Code, OwnerAppId FROM EntityType WHERE " + where, reader => new EntityType
            {
                Id = new Guid((string)reader["Id"]),
                Code = (string)reader["Code"],
                OwnerAppId = reader["OwnerAppId"] is string ? new Guid((string)reader["OwnerAppId"]) : (Guid?)null
            }, args).FirstOrDefault();
        }

        /// <summary>
        /// This reader is generic, so FeedViewSummary and FeedView share it. Type is stored as an
        /// integer.
        /// </summary>
        private static T readFeedView<T>(SqliteDataReader reader, T view) where T : FeedViewSummary
        {
            view.Id = new Guid((string)reader["Id"]);
            view.Name = (string)reader["Name"];
            view.Type = (FeedViewType)Convert.ToInt32(reader["Type"]);
            return view;
        }

        private object subscription(string column, IHasFeed stream)
        {
            // The column name is put directly into the SQL. The result is for the signed-in
            // account and the stream's feed.
            return database.Scalar("SELECT " + column + " FROM Subscription WHERE AccountId = @p0 AND FeedId = @p1", PulseContext.Current.SecurityContext.Account.Id, stream.FeedId);
        }

        /// <summary>
        /// The feed's filter of that type, made when the feed has none yet.
        /// </summary>
        private FeedFilter feedFilter(Guid feedId, FeedType feedType)
        {
            // With INSERT OR IGNORE, SQLite skips the row when it conflicts with one already
            // stored. The new Guid is then discarded.
            database.Execute("INSERT OR IGNORE INTO FeedFilter (FeedFilterId, FeedId, FeedType) VALUES (@p0, @p1, @p2)", Guid.NewGuid(), feedId, (int)feedType);
            // The stored row is read back, so the returned id is the one in the database and not
            // necessarily the Guid made above.
            var feedFilterId = (string)database.Scalar("SELECT FeedFilterId FROM FeedFilter WHERE FeedId = @p0 AND FeedType = @p1", feedId, (int)feedType);
            return new FeedFilter { FeedFilterId = new Guid(feedFilterId), FeedId = feedId, FeedType = feedType };
        }
    }
}
