using System.Web;

namespace Pulse.Web
{
    public static class HttpHelpers
    {
        /// <summary>
        /// Turns an application-relative url (~/...) into a path from the site root.
        /// </summary>
        public static string ResolveSiteUrl(string url)
        {
            if (!url.StartsWith("~/"))
                return url;
            return HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/') + url.Substring(1);
        }
    }
}
