/*
 * Declares the shared model of the site: accounts, groups, pages and lists, the activities posted
 * to them, notifications, statistics rows, and the descriptions of authentication and domain
 * security providers that the settings hold. Accounts, pages and lists implement IHasFeed, which
 * is what an Activity's To points at, and PulseConfiguration lists the concrete provider
 * description types by reflection. Most types are plain property bags; the few methods build
 * validators, redirectors or password reset tickets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Nordetra;
using Nordetra.Security;
using Pulse.Backend;
using Pulse.Data;

namespace Pulse
{
    /// <summary>
    /// Holds only the settings service it is given.
    /// </summary>
    public class PulseLicenseManager
    {
        public PulseLicenseManager(SettingsService settings)
        {
            Settings = settings;
        }

        public SettingsService Settings { get; private set; }

    }

    /// <summary>
    /// PulseConfiguration.RegisteredAuthenticationProviders finds the non-abstract subclasses of
    /// this type in its assembly by reflection, so a new provider type shows up there without any
    /// registration list.
    /// </summary>
    public class AuthenticationProviderDescription
    {
        public Guid Id { get; set; }
    }

    [DisplayName("WS-Federation")]
    public class FederatedAuthenticationProviderDescription : AuthenticationProviderDescription
    {
        /// <summary>
        /// With Required.Always, Json.NET fails deserialization when this property is missing or
        /// null, so settings JSON without an issuer URL cannot be loaded.
        /// </summary>
        [JsonProperty("IssuerUrl", Required = Required.Always)]
        [DisplayName("Issuer URL")]
        [Description("The address of the identity provider's WS-Federation sign-in page.")]
        public string IssuerUrl { get; set; }

        [JsonProperty("IssuerName", Required = Required.Always)]
        [DisplayName("Issuer name")]
        [Description("The name of the identity provider, as it appears in its tokens.")]
        public string IssuerName { get; set; }

        [JsonProperty("IssuerCertThumbprint", Required = Required.Always)]
        [DisplayName("Issuer certificate thumbprint")]
        [Description("The thumbprint of the certificate with which the identity provider signs its tokens.")]
        public string IssuerCertThumbprint { get; set; }

        /// <summary>
        /// Unlike the three issuer properties, this one is optional in the JSON and stays null when
        /// absent.
        /// </summary>
        [JsonProperty("PulseAuthenticationClaim")]
        [DisplayName("Account claim")]
        [Description("The type of the claim whose value names the Pulse account.")]
        public string PulseAuthenticationClaim { get; set; }
    }

    /// <summary>
    /// Being abstract, this class is left out of the registered providers; only its concrete
    /// subclasses, such as the built-in login, appear.
    /// </summary>
    public abstract class DirectAuthenticationProviderDescription : AuthenticationProviderDescription
    {
        /// <summary>
        /// The description's own properties play no part: the validator is built from the database
        /// passed in alone.
        /// </summary>
        public object CreateValidator(Database database)
        {
            return new InternalLoginValidator(database);
        }
    }

    [DisplayName("Built-in login")]
    public class BuiltinAuthenticationProviderDescription : DirectAuthenticationProviderDescription
    {
    }

    [DisplayName("OpenID")]
    public class OpenIdAuthenticationProviderDescription : AuthenticationProviderDescription
    {
        /// <summary>
        /// Without a JsonProperty attribute the endpoint is optional in the settings JSON, so
        /// GetRedirector may pass null along.
        /// </summary>
        public string ProviderEndpoint { get; set; }

        /// <summary>
        /// Builds a new redirector on each call from the current ProviderEndpoint, so a changed
        /// endpoint takes effect on the next call.
        /// </summary>
        public OpenIdRedirector GetRedirector()
        {
            return new OpenIdRedirector(ProviderEndpoint);
        }
    }

    public interface IUserNamePasswordValidator
    {
        /// <summary>
        /// As an out parameter, claim must be assigned by every implementation on every return,
        /// whatever the result.
        /// </summary>
        bool IsValid(string userName, string password, out string claim);
    }

    public class PasswordResetToken
    {
        /// <summary>An encrypted forms authentication ticket naming the login, valid for a day.</summary>
        public static string CreateTicket(string userName)
        {
            // The timeout is in minutes, so 1440 gives 24 hours; the ticket is not persistent.
            return System.Web.Security.FormsAuthentication.Encrypt(new System.Web.Security.FormsAuthenticationTicket(userName, false, 1440));
        }

        /// <summary>
        /// Whether Decrypt throws one of the two caught exceptions or returns null, the result is a
        /// token marked expired with no user name, so Expired alone tells whether UserName came
        /// from a readable ticket.
        /// </summary>
        public static PasswordResetToken CreateFromTicket(string ticket, Settings settings)
        {
            System.Web.Security.FormsAuthenticationTicket decrypted = null;
            try
            {
                decrypted = System.Web.Security.FormsAuthentication.Decrypt(ticket);
            }
            catch (ArgumentException)
            {
            }
            catch (FormatException)
            {
            }
            // A readable ticket keeps its own expiry: Expired turns true once its timeout has
            // passed, and UserName is still filled in.
            return decrypted == null ? new PasswordResetToken { Expired = true } : new PasswordResetToken { Expired = decrypted.Expired, UserName = decrypted.Name };
        }

        public bool Expired { get; set; }
        public string UserName { get; set; }
    }

    public class NotFoundPulseException : Exception
    {
    }

    public class AccessDeniedPulseException : Exception
    {
    }

    public class ValidationPulseException : Exception
    {
        public ValidationPulseException(string message)
            : base(message)
        {
        }

    }

    /// <summary>
    /// Members take the values 0 to 6 in the listed order, Administer being 0 and NoAccess 6, so
    /// inserting a member renumbers all those after it.
    /// </summary>
    public enum AccessLevel
    {
        Administer,
        Write,
        Publish,
        Contribute,
        View,
        Read,
        NoAccess,
    }

    /// <summary>
    /// Implemented by Account, PageSummary and ListSummary; an Activity's To is an IHasFeed, so it
    /// can be addressed to any of them.
    /// </summary>
    public interface IHasFeed
    {
        Guid FeedId { get; }
    }

    public interface IFeed
    {
        Guid FeedId { get; }
        Guid EntityTypeId { get; }
        string Name { get; }
        string Url { get; }
    }

    public interface IFeedFilter
    {
        Guid FeedId { get; }
        Guid FeedFilterId { get; }
    }

    /// <summary>
    /// The concrete IFeedFilter that ListDetail.Feeds can hold, adding a FeedType to the feed and
    /// filter ids.
    /// </summary>
    public class FeedFilter : IFeedFilter
    {
        public Guid FeedId { get; set; }
        public Guid FeedFilterId { get; set; }
        public FeedType FeedType { get; set; }
    }

    /// <summary>
    /// Both user and system accounts derive from this, and AuthorizationModule loads the signed-in
    /// account's feed through FeedId.
    /// </summary>
    public class Account : IHasFeed, ISecurityPrincipal
    {
        public Guid Id { get; set; }
        public Guid FeedId { get; set; }
        public string DisplayName { get; set; }
        public bool Disabled { get; set; }
        public string EmailAddress { get; set; }
    }

    public class UserAccount : Account
    {
        public string DefaultLanguage { get; set; }
    }

    public class SystemAccount : Account
    {
        public bool RequireSigning { get; set; }
    }

    public class Group : ISecurityPrincipal
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool CanViewPublicContent { get; set; }
    }

    public class PageSummary : IHasFeed
    {
        public Guid Id { get; set; }
        public Guid FeedId { get; set; }
        public string Name { get; set; }
        public bool IsBrowsable { get; set; }
        public string EmailAddress { get; set; }
        /// <summary>
        /// Nullable, so a summary can leave the counts out rather than report zero.
        /// </summary>
        public int? Followers { get; set; }
        public int? Updates { get; set; }
    }

    public class Page : PageSummary
    {
    }

    public class ListSummary : IHasFeed
    {
        public Guid Id { get; set; }
        public Guid FeedId { get; set; }
        public string Name { get; set; }
    }

    public class ListDetail : ListSummary
    {
        public List<IFeedFilter> Feeds { get; set; }
        public List<string> Searches { get; set; }
    }

    public enum FeedViewType
    {
        Personal,
    }

    public class FeedViewSummary
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public FeedViewType Type { get; set; }
    }

    public enum FeedType
    {
        Primary,
        ReadLater,
    }

    public class EntityType
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public Guid? OwnerAppId { get; set; }
    }

    public class DomainSecurity
    {
        public Guid? DomainSecurityProviderId { get; set; }
    }

    /// <summary>
    /// A domain security provider of the settings: it decides which sites may embed the streams of a system.
    /// </summary>
    public abstract class DomainSecurityProviderDescription
    {
        public Guid Id { get; set; }
    }

    [DisplayName("Allowed domains")]
    public class AllowedDomainsSecurityProviderDescription : DomainSecurityProviderDescription
    {
        [JsonProperty("Domains", Required = Required.Always)]
        [DisplayName("Domains")]
        [Description("The host names of the sites that may embed the streams, separated by commas.")]
        public string Domains { get; set; }
    }

    public class Conversation
    {
        public Guid Id { get; set; }
        public int UnreadMessages { get; set; }
        public List<Account> With { get; set; }
    }

    public class SearchSubscription
    {
        public SearchSubscription(Guid id, string phrase)
        {
            Id = id;
            Phrase = phrase;
        }

        public Guid Id { get; private set; }
        public string Phrase { get; private set; }

    }

    public class FollowerStats
    {
        public int Updates { get; set; }
        public int Followers { get; set; }
        public int Following { get; set; }
    }

    public class PageFollowerStats : FollowerStats
    {
        /// <summary>
        /// Sets all three counts at once; ListFollowerStats has no such constructor and is filled
        /// through the setters.
        /// </summary>
        public PageFollowerStats(int updates, int followers, int following)
        {
            Updates = updates;
            Followers = followers;
            Following = following;
        }

    }

    public class ListFollowerStats : FollowerStats
    {
    }

    /// <summary>
    /// Inside namespace Pulse the name File means this class, not System.IO.File, because types of
    /// the enclosing namespace take precedence over using directives; code here that wants the IO
    /// class must write System.IO.File.
    /// </summary>
    public class File
    {
        public string FileName { get; set; }
    }

    public class LinkedFile : File
    {
        public string Url { get; set; }
    }

    public class DataFile : File
    {
    }

    public enum ActivityFilter
    {
        None,
        All,
        Images,
        Files,
        Tasks,
    }

    public enum ActivityOrder
    {
        RecentActivities,
        DueDate,
    }

    public enum TaskFilter
    {
        MyTasks,
    }

    public enum QuestionsActivityView
    {
        New,
    }

    public enum AccountRelatedActivities
    {
        FollowAccount,
    }

    public enum PageRelatedActivities
    {
        FollowPage,
    }

    public enum ListRelatedActivities
    {
        FollowList,
    }

    public enum EntityListViewType
    {
        New,
        Top,
        Following,
    }

    public enum NotificationFilter
    {
        All,
    }

    public class Activity
    {
        public Guid Id { get; set; }
        public IHasFeed To { get; set; }
        public Account PostedBy { get; set; }
        public DateTime PostedUtc { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// Activities that carry like and comment totals derive from this; CommentActivity and
    /// AnswerActivity derive from Activity directly and have no such totals.
    /// </summary>
    public class TopLevelActivity : Activity
    {
        public int TotalLikes { get; set; }
        public int TotalComments { get; set; }
    }

    public class ShareFileActivity : TopLevelActivity
    {
        public Guid FileId { get; set; }
        public string FileName { get; set; }
    }

    public class ShareLinkActivity : TopLevelActivity
    {
        public string LinkUrl { get; set; }
    }

    public class ShareImageActivity : TopLevelActivity
    {
        public Guid ImageId { get; set; }
    }

    public class QuestionActivity : TopLevelActivity
    {
    }

    public class TaskActivity : TopLevelActivity
    {
    }

    public class CommentActivity : Activity
    {
    }

    public class AnswerActivity : Activity
    {
    }

    public class AccountRelatedActivity : Activity
    {
        public AccountRelatedActivities AccountRelatedActivityType { get; set; }
        public Account ReferencedAccount { get; set; }
        public Guid? ReferencedFeedId { get; set; }
    }

    public class PageRelatedActivity : Activity
    {
        public PageRelatedActivities PageRelatedActivityType { get; set; }
        public PageSummary ReferencedPage { get; set; }
    }

    public class ListRelatedActivity : Activity
    {
        public ListRelatedActivities ListRelatedActivityType { get; set; }
        public ListSummary ReferencedList { get; set; }
    }

    public class ActivitySet
    {
        public List<Activity> Activities { get; set; }
    }

    public class NotificationSet
    {
        public List<Notification> Notifications { get; set; }
        public string SinceKey { get; set; }
        public string PreviousKey { get; set; }
    }

    public class Notification
    {
        public Guid Id { get; set; }
        public long Sequence { get; set; }
        public NotificationType Type { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
        public DateTime CreatedUtc { get; set; }
        public bool IsRead { get; set; }
    }

    public enum ReportPeriod
    {
        Day,
        Week,
        Month,
    }

    public class UserCountStatistic
    {
        public DateTime Period { get; set; }
        public int Count { get; set; }
    }

    public class SystemActivityStatistic
    {
        public DateTime Period { get; set; }
        public int Count { get; set; }
    }

    public class AccountActivityStatistic
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime Period { get; set; }
        public int Count { get; set; }
    }

    public class PageActivityStatistic
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    public class WordStatistic
    {
        public DateTime Period { get; set; }
        public string Word { get; set; }
    }

    /// <summary>
    /// Sizes are long, so totals beyond what an int holds still fit.
    /// </summary>
    public class StorageUsage
    {
        public DateTime Period { get; set; }
        public long FileSize { get; set; }
        public long ImageSize { get; set; }
    }
}
