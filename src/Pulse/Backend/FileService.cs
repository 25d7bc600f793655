using System;
using System.Linq;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// Files as the activities that share them see them.
    /// </summary>
    public partial class FileService
    {
        private readonly Database database;

        public FileService(Database database)
        {
            this.database = database;
        }

        /// <summary>
        /// A LinkedFile when the file has the URL of its source, else a DataFile; null when missing.
        /// </summary>
        public File Get(Guid fileId, bool x)
        {
            // A Url column holding text gives a LinkedFile. A NULL Url is not a string, so it
            // gives a DataFile.
            return database.Query("SELECT FileName, Url FROM File WHERE Id = @p0",
                reader => reader["Url"] is string ? new LinkedFile { FileName = (string)reader["FileName"], Url = (string)reader["Url"] } : (File)new DataFile { FileName = (string)reader["FileName"] }, fileId).FirstOrDefault();
        }

        public object ListFileVersions(Guid fileId)
        {
            // The lookup is handed to a FeedService over the same database.
            return new FeedService(database).ListFileVersionsByfileId(fileId);
        }
    }
}
