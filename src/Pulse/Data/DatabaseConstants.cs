/*
 * Holds fixed ids for authentication providers, entity types and groups, which queries compare
 * against stored ids. It also declares the plain row classes filled by Database.GetFeed and
 * FeedService.GetVideo, and a notification type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Pulse.Data
{
    public static class DatabaseConstants
    {
        public static class AuthenticationProviders
        {
            public static readonly global::System.Guid Any = new global::System.Guid("ddbff794-5afa-0a2c-cc20-aa0de2ff4e77");
        }
        public static class EntityTypes
        {
            public static readonly global::System.Guid User = new global::System.Guid("3a062438-a168-6450-50ba-ae7ccd7da1af");
            public static readonly global::System.Guid Group = new global::System.Guid("5b17b9cd-de93-6dad-9a23-759f40211903");
            public static readonly global::System.Guid System = new global::System.Guid("96abdb92-908c-21e8-5a48-7b0d8966e91c");
            public static readonly global::System.Guid Tag = new global::System.Guid("cc46a104-3fd4-df10-a5be-bd6781b04074");
            public static readonly global::System.Guid Custom = new global::System.Guid("b57aef8c-9b12-3b64-b8af-a257015557e2");
        }
        public static class GroupIds
        {
            public static readonly global::System.Guid Employees = new global::System.Guid("e7a5fcba-9e58-cf30-e5d8-b5167aabb938");
            public static readonly global::System.Guid AllUsers = new global::System.Guid("d8bf091c-e50c-7527-4dbc-07f069d824a0");
        }
    }

    /// <summary>
    /// One Feed row: its id and entity type, as Database.GetFeed reads them.
    /// </summary>
    public class FeedRow
    {
        public Guid Id { get; set; }
        public Guid EntityTypeId { get; set; }
    }

    /// <summary>
    /// GetVideo fills this; ContentLength is the full stored size, while Data may hold only the
    /// requested byte range.
    /// </summary>
    public class VideoRow
    {
        public Guid Id { get; set; }
        public string ContentType { get; set; }
        public long? ContentLength { get; set; }
        public byte[] Data { get; set; }
        public Guid? ThumbImageId { get; set; }
    }

    /// <summary>
    /// Has a single member, for a new file upload to a stream.
    /// </summary>
    public enum NotificationType
    {
        NewStreamFileUpload,
    }
}
