-- The Pulse database (SQLite). Data.Database creates it from this file when the database file is missing.
CREATE TABLE Setting (
    Name TEXT NOT NULL PRIMARY KEY,
    Value TEXT NOT NULL
);

-- Streams that activities are posted to; every account has its own (EntityTypeId: DatabaseConstants.EntityTypes).
CREATE TABLE Feed (
    FeedId TEXT NOT NULL PRIMARY KEY,
    Name TEXT,
    EntityTypeId TEXT NOT NULL,
    Url TEXT
);

-- User and system accounts (which one: the EntityTypeId of the account's feed).
CREATE TABLE Account (
    AccountId TEXT NOT NULL PRIMARY KEY,
    FeedId TEXT NOT NULL UNIQUE REFERENCES Feed (FeedId),
    DisplayName TEXT,
    EmailAddress TEXT,
    DefaultLanguage TEXT,
    Disabled INTEGER NOT NULL DEFAULT 0,
    IsAdministrator INTEGER NOT NULL DEFAULT 0,
    RequireSigning INTEGER NOT NULL DEFAULT 0,
    InviteCode TEXT UNIQUE,
    InvitePending INTEGER NOT NULL DEFAULT 0
);

-- Groups of accounts (DatabaseConstants.GroupIds); members of a group that can view public content are not customers.
CREATE TABLE SecurityGroup (
    GroupId TEXT NOT NULL PRIMARY KEY,
    Name TEXT NOT NULL,
    CanViewPublicContent INTEGER NOT NULL DEFAULT 0
);
INSERT INTO SecurityGroup (GroupId, Name, CanViewPublicContent) VALUES ('e7a5fcba-9e58-cf30-e5d8-b5167aabb938', 'Employees', 1);
INSERT INTO SecurityGroup (GroupId, Name, CanViewPublicContent) VALUES ('d8bf091c-e50c-7527-4dbc-07f069d824a0', 'All users', 0);

CREATE TABLE GroupMember (
    GroupId TEXT NOT NULL REFERENCES SecurityGroup (GroupId),
    AccountId TEXT NOT NULL REFERENCES Account (AccountId),
    PRIMARY KEY (GroupId, AccountId)
);

-- The built-in logins; an account is linked to one by ExternalSystemLink ('AccountProvider/Id', UserName).
CREATE TABLE Login (
    UserName TEXT NOT NULL PRIMARY KEY COLLATE NOCASE,
    Salt TEXT NOT NULL,
    PasswordHash TEXT NOT NULL
);

-- Keys of an account in the systems of its authentication providers ('AccountProvider/Id', 'AccountProvider/Name').
CREATE TABLE ExternalSystemLink (
    AccountId TEXT NOT NULL REFERENCES Account (AccountId),
    AuthenticationProviderId TEXT NOT NULL,
    ExternalSystem TEXT NOT NULL,
    ExternalKey TEXT NOT NULL,
    PRIMARY KEY (AuthenticationProviderId, ExternalSystem, ExternalKey)
);

-- Client applications that users let act for them (OAuth 2 implicit grant), and the users who did.
CREATE TABLE ClientApp (
    ClientId TEXT NOT NULL PRIMARY KEY,
    Name TEXT NOT NULL,
    RedirectUri TEXT NOT NULL
);

CREATE TABLE ClientGrant (
    ClientId TEXT NOT NULL REFERENCES ClientApp (ClientId),
    AccountId TEXT NOT NULL REFERENCES Account (AccountId),
    PRIMARY KEY (ClientId, AccountId)
);

CREATE TABLE Certificate (
    Name TEXT NOT NULL PRIMARY KEY,
    Data BLOB NOT NULL
);

CREATE TABLE Log (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    TimeUtc TEXT NOT NULL,
    EventType INTEGER NOT NULL,
    EventId INTEGER NOT NULL,
    Source TEXT NOT NULL,
    Message TEXT NOT NULL
);

-- The kinds of feeds: DatabaseConstants.EntityTypes, and the item types of apps (OwnerAppId).
CREATE TABLE EntityType (
    Id TEXT NOT NULL PRIMARY KEY,
    Code TEXT NOT NULL UNIQUE,
    OwnerAppId TEXT
);
INSERT INTO EntityType (Id, Code) VALUES
    ('3a062438-a168-6450-50ba-ae7ccd7da1af', 'user'),
    ('5b17b9cd-de93-6dad-9a23-759f40211903', 'group'),
    ('96abdb92-908c-21e8-5a48-7b0d8966e91c', 'system'),
    ('cc46a104-3fd4-df10-a5be-bd6781b04074', 'tag'),
    ('b57aef8c-9b12-3b64-b8af-a257015557e2', 'custom');

-- Groups and custom pages; ParentFeedId is the feed of the system that owns a custom page.
CREATE TABLE Page (
    Id TEXT NOT NULL PRIMARY KEY,
    FeedId TEXT NOT NULL UNIQUE,
    ParentFeedId TEXT,
    Name TEXT NOT NULL,
    Description TEXT,
    IsBrowsable INTEGER NOT NULL DEFAULT 1,
    ExternalKey TEXT,
    EmailAddress TEXT
);

-- Tags.
CREATE TABLE List (
    Id TEXT NOT NULL PRIMARY KEY,
    FeedId TEXT NOT NULL UNIQUE,
    Name TEXT NOT NULL UNIQUE COLLATE NOCASE,
    ParentId TEXT
);

-- FeedType: 0 Primary (every activity of the feed), 1 ReadLater (the activities in FeedFilterActivity).
CREATE TABLE FeedFilter (
    FeedFilterId TEXT NOT NULL PRIMARY KEY,
    FeedId TEXT NOT NULL,
    FeedType INTEGER NOT NULL,
    UNIQUE (FeedId, FeedType)
);

CREATE TABLE FeedFilterActivity (
    FeedFilterId TEXT NOT NULL,
    ActivityId TEXT NOT NULL,
    PRIMARY KEY (FeedFilterId, ActivityId)
);

-- A user's named views of several feeds; Type 0 Personal.
CREATE TABLE FeedView (
    Id TEXT NOT NULL PRIMARY KEY,
    AccountId TEXT NOT NULL,
    Name TEXT NOT NULL,
    Type INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE FeedViewFeed (
    FeedViewId TEXT NOT NULL,
    FeedId TEXT NOT NULL,
    PRIMARY KEY (FeedViewId, FeedId)
);

-- Who follows which feed.
CREATE TABLE Subscription (
    AccountId TEXT NOT NULL,
    FeedId TEXT NOT NULL,
    Notify INTEGER NOT NULL DEFAULT 0,
    Favorite INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (AccountId, FeedId)
);

-- Access per stream: an account or a group (PrincipalId) has an AccessLevel (0 Administer ... 6 NoAccess) on a feed.
CREATE TABLE FeedAccess (
    FeedId TEXT NOT NULL,
    PrincipalId TEXT NOT NULL,
    AccessLevel INTEGER NOT NULL,
    PRIMARY KEY (FeedId, PrincipalId)
);

-- Invitations of accounts to pages.
CREATE TABLE Invite (
    FeedId TEXT NOT NULL,
    AccountId TEXT NOT NULL,
    PRIMARY KEY (FeedId, AccountId)
);

-- Where files can be picked from when posting to a feed.
CREATE TABLE FileSource (
    FeedId TEXT NOT NULL,
    Name TEXT NOT NULL,
    Url TEXT NOT NULL
);

CREATE TABLE Badge (
    AccountId TEXT NOT NULL,
    Name TEXT NOT NULL,
    AwardedUtc DATETIME NOT NULL
);

-- Type: Status, Question, Answer, Comment, Like, ShareFile, ShareLink, ShareImage, Task, AccountRelated, PageRelated,
-- ListRelated. Answers, comments and likes have the ParentId of their activity. The related (follow) activities name the
-- followed account, page or list in ReferencedId (and a system's feed in ReferencedFeedId).
CREATE TABLE Activity (
    Id TEXT NOT NULL PRIMARY KEY,
    Type TEXT NOT NULL,
    FeedId TEXT NOT NULL,
    PostedById TEXT NOT NULL,
    PostedUtc DATETIME NOT NULL,
    Text TEXT,
    ParentId TEXT,
    FileId TEXT,
    FileName TEXT,
    LinkUrl TEXT,
    ImageId TEXT,
    ReferencedId TEXT,
    ReferencedFeedId TEXT
);
CREATE INDEX ActivityFeed ON Activity (FeedId, PostedUtc);

-- The feeds (accounts, pages, tags) an activity mentions.
CREATE TABLE Mention (
    ActivityId TEXT NOT NULL,
    FeedId TEXT NOT NULL,
    PRIMARY KEY (ActivityId, FeedId)
);

-- Uploaded images (CreateImage and the cropped avatars); Size in bytes.
CREATE TABLE Image (
    Id TEXT NOT NULL PRIMARY KEY,
    Data BLOB NOT NULL,
    Size INTEGER NOT NULL,
    CreatedUtc DATETIME NOT NULL
);

-- Files and videos: a linked file has the Url of its source, a data file its uploads in FileVersion; a video may have a
-- thumbnail (Image).
CREATE TABLE File (
    Id TEXT NOT NULL PRIMARY KEY,
    FileName TEXT NOT NULL,
    Url TEXT,
    ThumbImageId TEXT
);

-- The uploads of a data file from Version 0 on; Size in bytes; ProcessingStatus 0 Completed, 1 Pending, 2 Failed (video
-- encoding); CdnId: the CDN the version was put on.
CREATE TABLE FileVersion (
    FileId TEXT NOT NULL,
    Version INTEGER NOT NULL,
    FileName TEXT NOT NULL,
    ContentType TEXT,
    Data BLOB NOT NULL,
    Size INTEGER NOT NULL,
    CreatedUtc DATETIME NOT NULL,
    CdnId TEXT,
    ProcessingStatus INTEGER NOT NULL DEFAULT 0,
    ProcessingStatusText TEXT,
    PRIMARY KEY (FileId, Version)
);

-- The avatar image of an account, page or tag (StreamId: the id of the account, page or list).
CREATE TABLE Avatar (
    StreamId TEXT NOT NULL PRIMARY KEY,
    ImageId TEXT NOT NULL
);

-- Who manages whom (the org chart).
CREATE TABLE Manager (
    AccountId TEXT NOT NULL PRIMARY KEY,
    ManagerId TEXT NOT NULL
);

-- Users who get no notifications by e-mail (Email 0).
CREATE TABLE NotificationSetting (
    AccountId TEXT NOT NULL PRIMARY KEY,
    Email INTEGER NOT NULL
);

-- The domain security provider (of the settings) that decides which sites may embed a system's streams.
CREATE TABLE DomainSecurity (
    FeedId TEXT NOT NULL PRIMARY KEY,
    DomainSecurityProviderId TEXT NOT NULL
);

-- The URL that the activities of a feed filter come from.
CREATE TABLE FeedSource (
    FeedFilterId TEXT NOT NULL PRIMARY KEY,
    Url TEXT NOT NULL
);

-- Tags hold streams (ListDetail.Feeds): the accounts and pages a tag holds are its membership.
CREATE TABLE ListFeed (
    ListId TEXT NOT NULL,
    FeedId TEXT NOT NULL,
    PRIMARY KEY (ListId, FeedId)
);

-- Search phrases that an account or a tag (SubscriberId: AccountId or List Id) follows.
CREATE TABLE SearchSubscription (
    Id TEXT NOT NULL PRIMARY KEY,
    SubscriberId TEXT NOT NULL,
    Phrase TEXT NOT NULL COLLATE NOCASE
);

-- Streams suggested to the members of a group (a suggestion: the rows of one Id), and the accounts that have read a suggestion.
CREATE TABLE SuggestedFeed (
    Id TEXT NOT NULL,
    GroupId TEXT NOT NULL,
    FeedId TEXT NOT NULL,
    PRIMARY KEY (Id, FeedId)
);

CREATE TABLE SuggestedFeedRead (
    SuggestedFeedId TEXT NOT NULL,
    AccountId TEXT NOT NULL,
    PRIMARY KEY (SuggestedFeedId, AccountId)
);

-- Direct messages: the members of each conversation, with the Sequence of the last message each has read.
CREATE TABLE ConversationMember (
    ConversationId TEXT NOT NULL,
    AccountId TEXT NOT NULL,
    LastReadSequence INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (ConversationId, AccountId)
);

CREATE TABLE DirectMessage (
    Sequence INTEGER PRIMARY KEY AUTOINCREMENT,
    ConversationId TEXT NOT NULL,
    PostedById TEXT NOT NULL,
    PostedUtc DATETIME NOT NULL,
    Text TEXT NOT NULL
);

-- A user's notifications (Type: NotificationType); Url is the site-relative address of what it is about.
CREATE TABLE Notification (
    Sequence INTEGER PRIMARY KEY AUTOINCREMENT,
    Id TEXT NOT NULL UNIQUE,
    AccountId TEXT NOT NULL,
    Type INTEGER NOT NULL,
    Text TEXT NOT NULL,
    Url TEXT NOT NULL,
    CreatedUtc DATETIME NOT NULL,
    IsRead INTEGER NOT NULL DEFAULT 0
);