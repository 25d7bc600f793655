/*
 * Stores images, files and file versions as BLOBs in SQLite and reads them back. A file is one
 * File row plus numbered FileVersion rows. The newest version supplies the content, size and CDN
 * id, while the File row carries the latest name. Videos are stored as files, and GetVideo can
 * return a byte range of the newest version. Avatars are re-encoded as PNG and saved as new Image
 * rows, which the Avatar table links to a stream id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// Images, files with their versions, videos (files too) and the avatars of streams.
    /// </summary>
    public partial class FeedService
    {
        /// <summary>
        /// The whole byte array is stored, with its length as Size; the returned new Guid is the
        /// only handle to the image.
        /// </summary>
        public Guid CreateImage(byte[] data)
        {
            var id = Guid.NewGuid();
            database.Execute("INSERT INTO Image (Id, Data, Size, CreatedUtc) VALUES (@p0, @p1, @p2, @p3)", id, data, data.Length, DateTime.UtcNow);
            return id;
        }

        /// <summary>
        /// The File row is inserted first, then version 0 is added through AddFileVersion, which
        /// also sets the File name again.
        /// </summary>
        public Guid CreateFile(Stream stream, string fileName, string contentType)
        {
            var id = Guid.NewGuid();
            database.Execute("INSERT INTO File (Id, FileName) VALUES (@p0, @p1)", id, fileName);
            AddFileVersion(id, fileName, contentType, stream);
            return id;
        }

        public Guid CreateVideo(Stream stream, string fileName, string contentType)
        {
            // Creates an ordinary file, so a video's versions, name and content type behave
            // exactly like any other file's.
            return CreateFile(stream, fileName, contentType);
        }

        /// <summary>
        /// The file's next version (the first is 0); the file takes its name.
        /// </summary>
        internal void AddFileVersion(Guid fileId, string fileName, string contentType, Stream stream)
        {
            // The whole stream is copied into memory before the insert, so the entire upload is
            // held in RAM at once.
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            var data = buffer.ToArray();
            // The version number is the count of the file's existing versions, taken inside the
            // INSERT…SELECT; with versions 0 and 1 present, the new row gets 2.
            database.Execute("INSERT INTO FileVersion (FileId, Version, FileName, ContentType, Data, Size, CreatedUtc) SELECT @p0, COUNT(*), @p1, @p2, @p3, @p4, @p5 FROM FileVersion WHERE FileId = @p0",
                fileId, fileName, contentType, data, data.Length, DateTime.UtcNow);
            // The File row's name is overwritten with this version's name, so it always shows the
            // name of the latest upload.
            database.Execute("UPDATE File SET FileName = @p1 WHERE Id = @p0", fileId, fileName);
        }

        /// <summary>
        /// The video's latest version with the bytes from start to end (inclusive; the whole when both are null); null when missing.
        /// </summary>
        public VideoRow GetVideo(Guid videoId, long? start, long? end, object x)
        {
            // SQLite substr counts from 1, so the zero-based start is shifted by one. For start
            // 100 and end 199 this gives substr(Data, 101, 100), which is 100 bytes. With no end
            // the length is int.MaxValue, meaning the rest of the data. ContentLength remains the
            // whole file size, not the slice length.
            long first = start ?? 0;
            return database.Query("SELECT v.ContentType, v.Size, substr(v.Data, @p1, @p2) AS Data, f.ThumbImageId FROM File f JOIN FileVersion v ON v.FileId = f.Id WHERE f.Id = @p0 ORDER BY v.Version DESC LIMIT 1",
                reader => new VideoRow
                {
                    Id = videoId,
                    ContentType = reader["ContentType"] as string,
                    ContentLength = Convert.ToInt64(reader["Size"]),
                    Data = reader["Data"] as byte[] ?? new byte[0],
                    ThumbImageId = reader["ThumbImageId"] is string ? new Guid((string)reader["ThumbImageId"]) : (Guid?)null
                }, videoId, first + 1, end.HasValue ? end.Value - first + 1 : int.MaxValue).FirstOrDefault();
        }

        public Bitmap GetImage(Guid streamId, Guid imageId)
        {
            var data = database.Scalar("SELECT Data FROM Image WHERE Id = @p0", imageId) as byte[];
            // A missing Image row yields null instead of a Bitmap.
            return data == null ? null : new Bitmap(new MemoryStream(data));
        }

        /// <summary>
        /// All three avatar setters share setAvatar; the kind of stream only appears in the method
        /// name.
        /// </summary>
        public void SetAccountAvatar(Bitmap image, Guid streamId)
        {
            setAvatar(image, streamId);
        }

        public void SetPageAvatar(Bitmap image, Guid streamId)
        {
            setAvatar(image, streamId);
        }

        public void SetListAvatar(Bitmap image, Guid streamId)
        {
            setAvatar(image, streamId);
        }

        public FileCdnInfo GetFileCdnInfo(Guid fileId)
        {
            // Only the highest Version's CdnId is read; a missing file or a NULL CdnId both give a
            // FileCdnInfo with CdnId null.
            var cdnId = database.Scalar("SELECT CdnId FROM FileVersion WHERE FileId = @p0 ORDER BY Version DESC LIMIT 1", fileId) as string;
            return new FileCdnInfo { CdnId = cdnId == null ? (Guid?)null : new Guid(cdnId) };
        }

        public IEnumerable<FileVersionRecord> ListFileVersionsByfileId(Guid fileId)
        {
            // Versions are listed newest first, and ProcessingStatus is read as an integer and
            // cast to FileProcessingStatus.
            return database.Query("SELECT Version, FileName, Size, CreatedUtc, ProcessingStatus, ProcessingStatusText FROM FileVersion WHERE FileId = @p0 ORDER BY Version DESC", reader => new FileVersionRecord
            {
                Version = Convert.ToInt32(reader["Version"]),
                FileName = (string)reader["FileName"],
                Size = Convert.ToInt64(reader["Size"]),
                CreatedUtc = DateTime.SpecifyKind((DateTime)reader["CreatedUtc"], DateTimeKind.Utc),
                FileProcesingStatus = (FileProcessingStatus)Convert.ToInt32(reader["ProcessingStatus"]),
                ProcessingStatusText = reader["ProcessingStatusText"] as string
            }, fileId);
        }

        /// <summary>
        /// The bitmap is saved as PNG into a fresh Image row. INSERT OR REPLACE then points the
        /// Avatar row at the new image, replacing the old row when it clashes on a unique key.
        /// </summary>
        private void setAvatar(Bitmap image, Guid streamId)
        {
            using (var buffer = new MemoryStream())
            {
                image.Save(buffer, System.Drawing.Imaging.ImageFormat.Png);
                database.Execute("INSERT OR REPLACE INTO Avatar (StreamId, ImageId) VALUES (@p0, @p1)", streamId, CreateImage(buffer.ToArray()));
            }
        }
    }
}
