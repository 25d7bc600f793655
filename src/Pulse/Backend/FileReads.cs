using System;
using System.Collections.Generic;
using System.Linq;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// The reads of files and their versions that the activity fragments need (issue 12 owns files; it reconciles these).
    /// </summary>
    public partial class FileService
    {
        /// <summary>
        /// A linked file (with its URL) or a file kept here; null when there is none.
        /// </summary>
        public File Get(Guid fileId, bool x)
        {
            return Pulse.Web.Backend.Current.Database.Query("SELECT FileName, Url FROM File WHERE Id = @p0", reader =>
            {
                var file = reader["Url"] is string ? new LinkedFile { Url = (string)reader["Url"] } : (File)new DataFile();
                file.FileName = (string)reader["FileName"];
                return file;
            }, fileId).FirstOrDefault();
        }

        public object ListFileVersions(Guid fileId)
        {
            return Pulse.Web.Backend.Current.Feeds.ListFileVersionsByfileId(fileId);
        }
    }

    public partial class FeedService
    {
        public FileCdnInfo GetFileCdnInfo(Guid fileId)
        {
            var cdnId = database.Scalar("SELECT CdnId FROM File WHERE Id = @p0", fileId) as string;
            return new FileCdnInfo { CdnId = cdnId == null ? (Guid?)null : new Guid(cdnId) };
        }

        /// <summary>
        /// The versions of the file, newest first.
        /// </summary>
        public IEnumerable<FileVersionRecord> ListFileVersionsByfileId(Guid fileId)
        {
            return database.Query("SELECT Version, FileName, CreatedUtc, ProcessingStatus, ProcessingStatusText FROM FileVersion WHERE FileId = @p0 ORDER BY Version DESC", reader => new FileVersionRecord
            {
                Version = Convert.ToInt32(reader["Version"]),
                FileName = (string)reader["FileName"],
                CreatedUtc = DateTime.SpecifyKind((DateTime)reader["CreatedUtc"], DateTimeKind.Utc),
                FileProcesingStatus = Convert.ToInt32(reader["ProcessingStatus"]),
                ProcessingStatusText = reader["ProcessingStatusText"] as string
            }, fileId);
        }

        public VideoRow GetVideo(Guid videoId, long? start, long? end, object x)
        {
            var thumbImageId = database.Scalar("SELECT ThumbImageId FROM File WHERE Id = @p0", videoId) as string;
            return new VideoRow { Id = videoId, ThumbImageId = thumbImageId == null ? (Guid?)null : new Guid(thumbImageId) };
        }
    }
}
