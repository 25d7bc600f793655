-- The Pulse database (SQLite). Data.Database creates it from this file when the database file is missing.
CREATE TABLE Setting (
    Name TEXT NOT NULL PRIMARY KEY,
    Value TEXT NOT NULL
);

CREATE TABLE Account (
    Id TEXT NOT NULL PRIMARY KEY,
    FeedId TEXT NOT NULL,
    DisplayName TEXT NOT NULL,
    EmailAddress TEXT,
    Disabled INTEGER NOT NULL DEFAULT 0,
    UserName TEXT COLLATE NOCASE UNIQUE,
    InviteCode TEXT UNIQUE,
    InvitePending INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "Group" (
    Id TEXT NOT NULL PRIMARY KEY,
    Name TEXT NOT NULL,
    CanViewPublicContent INTEGER NOT NULL DEFAULT 0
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
