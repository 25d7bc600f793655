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
