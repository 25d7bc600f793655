/*
 * Runs after forms authentication on each request and turns the authenticated name into the
 * request's PulseContext, holding either an account with its administrator flag and feed or an
 * anonymous context.
 */
using System;
using System.Web;
using Pulse.Backend;

namespace Pulse.Web.Modules
{
    /// <summary>
    /// Sets the request's PulseContext from the forms authentication cookie, whose name is the account id.
    /// </summary>
    public class AuthorizationModule : IHttpModule
    {
        public static string GetLoginUrl()
        {
            // App-relative; HttpHelpers.ResolveSiteUrl turns it into a path from the site root.
            return "~/Login";
        }

        public void Init(HttpApplication context)
        {
            context.PostAuthenticateRequest += (sender, e) => PulseContext.SetCurrentContext(createContext(HttpContext.Current));
        }

        public void Dispose()
        {
        }

        private static PulseContext createContext(HttpContext context)
        {
            Guid accountId;
            Account account = null;
            // An unauthenticated user, a name that is not a Guid, or a backend without a database
            // all leave account null, giving a non-administrator context over an empty Feed.
            if (context.User != null && context.User.Identity.IsAuthenticated && Guid.TryParse(context.User.Identity.Name, out accountId)
                && Backend.Current.Database != null)
            {
                account = Backend.Current.Accounts.GetAccount(accountId);
            }
            var securityContext = new SecurityContext(account) { IsAdministrator = account != null && Backend.Current.Accounts.IsAdministrator(account) };
            return new PulseContext(securityContext, new FeedContext(account == null ? new Feed() : Backend.Current.Feeds.GetFeed(account.FeedId)));
        }
    }
}
