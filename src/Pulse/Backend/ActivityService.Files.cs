/*
 * Stores a new version of a shared file through the feed service, then renames the activity. The
 * rename only takes effect when that activity shares this file id.
 */
using System;
using System.IO;

namespace Pulse.Backend
{
    /// <summary>
    /// New versions of the files that activities share.
    /// </summary>
    public partial class ActivityService
    {
        public void UpdateFile(Guid fileId, Guid activityId, string fileName, string contentType, Stream stream)
        {
            var backend = Pulse.Web.Backend.Current;
            backend.Feeds.AddFileVersion(fileId, fileName, contentType, stream);
            backend.Database.Execute("UPDATE Activity SET FileName = @p2 WHERE Id = @p0 AND FileId = @p1", activityId, fileId, fileName);
        }
    }
}
