-- The Pulse database (SQLite). Data.Database creates it from this file when the database file is missing.
CREATE TABLE Setting (
    Name TEXT NOT NULL PRIMARY KEY,
    Value TEXT NOT NULL
);
