/*
 * Data holders that the backend services fill from database rows and pass on, for example
 * ClientApp filled by AccessService and Feed filled by ActivityCache as an activity's target.
 * NotificationEmailConfig is the one type with logic: it builds a page's mail address from its
 * parts.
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

namespace Pulse.Backend
{
    public class NotificationEmailConfig
    {
        public bool PageCanHaveAddress { get; set; }
        public string PageAddressPrefix { get; set; }
        public string PageAddressSuffix { get; set; }
        /// <summary>
        /// Joins the prefix, the given text and the suffix, then parses the result, so MailAddress
        /// throws FormatException when the combined text is not a valid address.
        /// </summary>
        public System.Net.Mail.MailAddress GetPageAddress(string emailAddress)
        {
            return new System.Net.Mail.MailAddress(PageAddressPrefix + emailAddress + PageAddressSuffix);
        }
    }

    public class CdnConfig
    {
        public string Id { get; set; }
        public bool Disabled { get; set; }
        public bool ForDocument { get; set; }
    }

    public class ExternalSystemLink
    {
        public string ExternalSystem { get; set; }
        public string Key { get; set; }
    }

    public class Subscription
    {
        public Guid FeedId { get; set; }
    }

    public class SuggestedFeed
    {
        public Guid Id { get; set; }
        public List<IFeedFilter> Feeds { get; set; }
    }

    public class ExpertiseEntry
    {
        public object User { get; set; }
        public int Posts { get; set; }
    }

    public class ClientApp
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string RedirectUri { get; set; }
    }

    /// <summary>
    /// A feed as the Feed table keeps it.
    /// </summary>
    public class Feed : IFeed, IHasFeed
    {
        public Guid FeedId { get; set; }
        public Guid EntityTypeId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }

    public class DirectMessage
    {
        public long Sequence { get; set; }
        public Account PostedBy { get; set; }
        public DateTime PostedUtc { get; set; }
        public string Text { get; set; }
    }

    public class FeedView : FeedViewSummary
    {
        public List<FeedViewItem> Feeds { get; set; }
    }

    public class FeedViewItem
    {
        public Guid FeedId { get; set; }
        public string Name { get; set; }
    }

    public class FileSource
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }

    public class FileCdnInfo
    {
        public Guid? CdnId { get; set; }
    }

    public class FileVersionRecord
    {
        public int Version { get; set; }
        public string FileName { get; set; }
        public DateTime CreatedUtc { get; set; }
        public object FileProcesingStatus { get; set; }
        public string ProcessingStatusText { get; set; }
        public long Size { get; set; }
    }

    /// <summary>
    /// The members take the values 0, 1 and 2 in declaration order, since none is set explicitly.
    /// </summary>
    public enum FileProcessingStatus
    {
        Completed,
        Pending,
        Failed,
    }
}
