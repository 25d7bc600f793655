/*
 * Before the MVC handler runs, sends signed-in users away from the main site pages. This applies
 * to requests for the root, streams, settings or reports paths, except the streams start page, RSS
 * feeds, and embed, ajax or xdPath requests. For these, a profile view of an account linked to
 * "AccountProvider/Name" first goes to the configured profile URL. Otherwise, if a host site URL
 * is set, the user is redirected there, with the current address in its pulseUrl query value.
 * Requests whose security context has no account pass through untouched.
 */
using System;
using System.Web;
using System.Linq;
using Pulse.Client;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;

namespace Pulse.Web.UI
{
    public class RedirectModule : IHttpModule
    {
        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.PreRequestHandlerExecute += new EventHandler(context_PreRequestHandlerExecute);
        }

        private void context_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            // Paths here are app-relative, such as "~/streams/abc". The prefix checks below also
            // match longer segments such as "~/streamsx".
            string path = HttpContext.Current.Request.AppRelativeCurrentExecutionFilePath;

            if (HttpContext.Current.Handler is MvcHandler)
            {
                if ((path.Equals("~/", StringComparison.InvariantCultureIgnoreCase) ||
                    path.StartsWith("~/streams", StringComparison.InvariantCultureIgnoreCase) ||
                    path.StartsWith("~/settings", StringComparison.InvariantCultureIgnoreCase) ||
                    path.StartsWith("~/reports", StringComparison.InvariantCultureIgnoreCase)) &&
                    (!path.StartsWith("~/streams/start", StringComparison.InvariantCultureIgnoreCase)) &&
                    (!path.EndsWith("/rss", StringComparison.InvariantCultureIgnoreCase)) &&
                    (!string.Equals(HttpContext.Current.Request["mode"], "embed", StringComparison.InvariantCultureIgnoreCase)) &&
                    (!string.Equals(HttpContext.Current.Request["ajax"], "true", StringComparison.InvariantCultureIgnoreCase)) &&
                    (string.IsNullOrWhiteSpace(HttpContext.Current.Request["xdPath"])) &&
                    PulseContext.Current != null && PulseContext.Current.SecurityContext != null && PulseContext.Current.SecurityContext.Account != null)
                {
                    //Redirect to external site for external user.
                    redirectIfExternalPageRequest();

                    // Response.Redirect(url) ends the response, so when the profile redirect above
                    // fires, this host-site step never runs.
                    string url = Backend.Current.Accounts.GetHostSiteUrl();
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        UriBuilder hostSiteUri = new UriBuilder(url);
                        System.Collections.Specialized.NameValueCollection qs = HttpUtility.ParseQueryString(hostSiteUri.Query);
                        qs.Remove("pulseUrl");
                        qs.Add("pulseUrl", HttpContext.Current.Request.Url.ToString());
                        hostSiteUri.Query = qs.ToString();
                        HttpContext.Current.Response.Redirect(hostSiteUri.ToString());
                    }
                }
            }
        }

        private void redirectIfExternalPageRequest()
        {
            // Applies only to the Streams controller's ViewProfile action, with both names
            // compared ignoring case.
            if (string.Compare((string)HttpContext.Current.Request.RequestContext.RouteData.Values["controller"], "Streams", true) == 0
                && string.Compare((string)HttpContext.Current.Request.RequestContext.RouteData.Values["action"], "ViewProfile", true) == 0)
            {
                //user profile redirect rule - allow external user to redirect to their custom profile page
                var redirectUrl = PulseConfiguration.Current.GetSettings().UserProfileUrl;
                Guid id;
                if (!string.IsNullOrWhiteSpace(redirectUrl) && Guid.TryParse((string)HttpContext.Current.Request.RequestContext.RouteData.Values["id"], out id))
                {
                    // Uses only the first link whose ExternalSystem equals "AccountProvider/Name"
                    // exactly.
                    var foreignKey = Backend.Current.Accounts.ListExternalSystemLinksForAccount(id)
                        .Where(x => x.ExternalSystem == "AccountProvider/Name")
                        .FirstOrDefault();
                    if (foreignKey != null)
                    {
                        HttpContext.Current.Response.Redirect(string.Format(redirectUrl, foreignKey.Key));
                    }
                }
            }
        }

        private Page getPage(string id)
        {
            Guid pageId;
            return string.IsNullOrWhiteSpace(id) || !Guid.TryParse(id, out pageId) ? null : Backend.Current.Feeds.GetPage(pageId);
        }
    }
}
