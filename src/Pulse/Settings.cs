/*
 * Holds the site settings as plain properties, only the language list being filled in by the
 * constructor, plus a string helper that replaces the first match.
 */
using System;
using System.Collections.Generic;
using Pulse.Backend;

namespace Pulse
{
    /// <summary>
    /// The site settings, kept in the database as one JSON document.
    /// </summary>
    public class Settings
    {
        public Settings()
        {
            // The other lists start null; this one starts empty.
            SupportedLanguagesList = new List<string>();
        }

        public string SiteUrl { get; set; }
        public string UserProfileUrl { get; set; }
        public string HostSiteUrl { get; set; }
        public List<string> SupportedLanguagesList { get; set; }
        public string DefaultLanguage { get; set; }
        public List<AuthenticationProviderDescription> AuthenticationProviders { get; set; }
        public List<DomainSecurityProviderDescription> DomainSecurityProviders { get; set; }
        public bool EnableClientAccess { get; set; }
        public bool EnableVideoEncoding { get; set; }
        public NotificationEmailConfig NotificationEmailConfig { get; set; }
        public bool AccountSyncEnabled { get; set; }
        public TimeSpan AccountSyncTaskPeriod { get; set; }
    }

    public static class StringExtensions
    {
        public static string ReplaceFirst(this string text, string search, string replace)
        {
            int index = text.IndexOf(search, StringComparison.Ordinal);
            // Ordinal, first match only: "a-b-c" with "-" and "+" gives "a+b-c"; an empty search
            // matches at index 0, so the replacement goes in front.
            return index < 0 ? text : text.Substring(0, index) + replace + text.Substring(index + search.Length);
        }
    }
}
