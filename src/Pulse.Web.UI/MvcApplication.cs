using System;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Security;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;

using SignalR.Hosting.AspNet;
using SignalR.Hosting.AspNet.Routing;

using Pulse.Client;
using Pulse.Web.Modules;
using WL.ExceptionHandling;
using System.Globalization;
using SignalR.Transports;
using Pulse.Web.UI.SignalR;
using System.Threading;

namespace Pulse.Web.UI
{
    // Note: For instructions on enabling IIS6 or IIS7 classic mode, 
    // visit http://go.microsoft.com/?LinkId=9394801
    public partial class MvcApplication : System.Web.HttpApplication
    {
        /// <summary>
        /// Init runs once for each pooled HttpApplication instance, so every instance subscribes
        /// its own handlers.
        /// </summary>
        public override void Init()
        {
            base.Init();
            this.Error += new EventHandler(MvcApplication_Error);
            this.BeginRequest += new EventHandler(MvcApplication_BeginRequest);
            this.EndRequest += new EventHandler(MvcApplication_EndRequest);
            this.PostAuthenticateRequest += new EventHandler(MvcApplication_PostAuthenticateRequest);
            this.PostAuthorizeRequest += new EventHandler(MvcApplication_PostAuthorizeRequest);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        void MvcApplication_EndRequest(object sender, EventArgs e)
        {
            // The context is reset here and in BeginRequest, so every request starts and ends with
            // no current context.
            PulseContext.SetCurrentContext(null);

            // If this is an ajax request then the login page cannot be displayed within our page.
            // Instead create a special response code that will be caught by the client javascript
            // and the page navigated to the login page.
            var ctx = new HttpContextWrapper(Context);
            if (ctx.Response.StatusCode == (int)HttpStatusCode.Found && ctx.Request.IsAjaxRequest())
            {
                ctx.Response.Clear();
                Context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
            }
        }

        /// <summary>
        /// For full-page requests, this sends section urls to their "#!" form. For example,
        /// "/streams/x/activities?y=1" becomes "/#!streams/x/activities?y=1".
        /// </summary>
        void MvcApplication_PostAuthorizeRequest(object sender, EventArgs e)
        {
            string lpath = Request.Url.AbsolutePath.ToLower();
            // Skip url correction for services where
            //  a) The RequestContext is explicitly disabled 
            //  b) The qs indicates we are requesting data about an embedded gadget
            // Skip url correction for certain urls that are not routed
            //  a) Services
            //  b) Chart
            //  c) Rss
            //  d) images
            //  e) scripts
            if (lpath.Contains("/services/") || lpath.Contains("chartimg.axd") || lpath.EndsWith("rss")
                || lpath.Contains("/images/") || lpath.Contains("/scripts/")
                || (lpath.Contains("/embed") && !lpath.Contains("/embedsecurity")
                || (string.Equals(HttpContext.Current.Request["mode"], "embed", StringComparison.OrdinalIgnoreCase) || (!string.IsNullOrWhiteSpace(HttpContext.Current.Request["xdPath"])))))
            {
                // && binds tighter than ||, so mode=embed or any xdPath skips the rewrite whatever
                // the path is.
                return;
            }
            
            // don't rewrite if the url has already been rewritten
            if (!lpath.Contains("#!"))
            {
                // don't rewrite if this is a an ajax request.
                if ((Request.QueryString["ajax"] == null || !(Request.QueryString["ajax"] == "true")))
                {
                    // rewrite the url if its a pulse stream
                    if (lpath.Contains("/streams/") || lpath.EndsWith("/streams"))
                    {
                        if (useHashNav())
                        {        
                            // Response.Redirect ends the request, so only the first matching block
                            // below redirects. The path comes from lpath and is lowercased, while
                            // the query keeps its case.
                            Response.Redirect(lpath.ReplaceFirst(@"/streams", @"/#!streams") + Request.Url.Query);
                        }
                    }

                    // rewrite the url if its an Error page
                    if (lpath.Contains("/error/") || lpath.EndsWith("/error"))
                    {
                        if (useHashNav())
                        {
                            Response.Redirect(lpath.ReplaceFirst(@"/error", @"/#!error") + Request.Url.Query);
                        }
                    }

                    // rewrite the url if its a search page
                    if (lpath.Contains("/search/") || lpath.EndsWith("/search"))
                    {
                        if (useHashNav())
                        {
                            Response.Redirect(lpath.ReplaceFirst(@"/search", @"/#!search") + Request.Url.Query);
                        }
                    }
                    // rewrite the url if its a settings page
                    if (lpath.Contains("/settings/") || lpath.EndsWith("/settings"))
                    {
                        if (useHashNav())
                        {
                            Response.Redirect(lpath.ReplaceFirst(@"/settings", @"/#!settings") + Request.Url.Query);
                        }
                    }

                    // rewrite the url if its a reports page
                    if (lpath.Contains("/reports/") || lpath.EndsWith("/reports"))
                    {
                        if (useHashNav())
                        {
                            Response.Redirect(lpath.ReplaceFirst(@"/reports", @"/#!reports") + Request.Url.Query);
                        }
                    }

                    // rewrite the url if its a Developer page
                    if (lpath.Contains("/developers/") || lpath.EndsWith("developers"))
                    {
                        if (useHashNav())
                        {
                            Response.Redirect(lpath.ReplaceFirst(@"/developers", @"/#!developers") + Request.Url.Query);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// This returns true when no connection string is set. The checks below only run when a
        /// matching section path is being rewritten.
        /// </summary>
        private bool useHashNav()
        {
            //#!url isn't used for new user on-boarding
            if (PulseConfiguration.Current.ConnectionString != null)
            {
                //When a host site url is set, do not redirect to "#!" path
                string hostSiteUrl = Backend.Current.Accounts.GetHostSiteUrl();
                if (!string.IsNullOrWhiteSpace(hostSiteUrl)) { return false; }

                //Do not redirect to "#!" path (interrupt) for below scenarios:
                var routeData = RouteTable.Routes.GetRouteData(new HttpContextWrapper(HttpContext.Current));
                if (routeData != null)
                {
                    if (string.Compare((string)routeData.Values["controller"], "Streams", true) == 0)
                    {
                        //Activitypage incoming call(through URL), its custom url is populated, the user is treated as external user.
                        if (string.Compare((string)routeData.Values["action"], "Activities", true) == 0)
                        {
                            Page page = getPage((string)routeData.Values["id"]);
                            if (page != null)
                            {
                                IFeed feed = Backend.Current.Feeds.GetFeed(page.FeedId);
                                // A page whose feed has its own url is served at that url, not
                                // under "#!".
                                if (!string.IsNullOrWhiteSpace(feed.Url)) { return false; }
                            }
                        }
                        //usre's profile view, user profile rule is populated, and the user has an external system user id
                        else if (string.Compare((string)routeData.Values["action"], "ViewProfile", true) == 0)
                        {
                            //user profile url redirect rule - check if the user profile rule is populated.
                            //It indicates that the callee is an external user. 
                            if (!string.IsNullOrWhiteSpace(PulseConfiguration.Current.GetSettings().UserProfileUrl))
                            {
                                Guid id;
                                if (Guid.TryParse((string)routeData.Values["id"], out id))
                                {
                                    // A link of system "AccountProvider/Name" marks an externally
                                    // managed user. RedirectModule uses the same test, so keep the
                                    // two in step.
                                    var foreignKey = Backend.Current.Accounts.ListExternalSystemLinksForAccount(id)
                                        .Where(x => x.ExternalSystem == "AccountProvider/Name")
                                        .FirstOrDefault();
                                    if (foreignKey != null)
                                    {
                                        //This is an externally managed user.
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        private Page getPage(string id)
        {
            Guid pageId;
            // This returns null for an empty or non-GUID id instead of querying.
            return string.IsNullOrWhiteSpace(id) || !Guid.TryParse(id, out pageId) ? null : Backend.Current.Feeds.GetPage(pageId);
        }

        void MvcApplication_BeginRequest(object sender, EventArgs e)
        {
            PulseContext.SetCurrentContext(null);
            // Buffering keeps headers unsent, so later Redirect, Clear and status changes can
            // still replace the output.
            HttpContext.Current.Response.BufferOutput = true;
        }

        void MvcApplication_PostAuthenticateRequest(object sender, EventArgs e)
        {
            var user = PulseContext.Current != null ? PulseContext.Current.SecurityContext.Account as UserAccount : null;

            var languageCode = string.Empty;

            if (user != null && user.DefaultLanguage != null)
            {
                languageCode = user.DefaultLanguage;
            }
            //Set the language code with below precedence: user, browser, and site.
            if (languageCode.Equals(string.Empty))
            {
                //Check for browser language 
                if (HttpContext.Current.Request.UserLanguages != null)
                {
                    // Entries are compared as given. An entry that carries a quality value such as
                    // ";q=0.8" will not match a plain language name.
                    foreach (var userLanguage in HttpContext.Current.Request.UserLanguages)
                    {
                        if (PulseConfiguration.Current.GetSettings().SupportedLanguagesList.Contains(userLanguage))
                        {
                            languageCode = userLanguage;
                            break;
                        }
                    }
                }

                //Check for site language
                if (languageCode.Equals(string.Empty) && PulseConfiguration.Current.GetSettings().DefaultLanguage != null)
                {
                    languageCode = PulseConfiguration.Current.GetSettings().DefaultLanguage;
                }
            }

            if (!languageCode.Equals(string.Empty))
            {
                // A neutral name such as "fr" becomes a specific culture. An unknown name throws.
                // When no language is found, the culture is left untouched.
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(languageCode);
                System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(languageCode);
            }
        }

        //Customized error handling
        void MvcApplication_Error(object sender, EventArgs e)
        {
            HttpException exception = HttpContext.Current.Error as HttpException;
            
            if (exception != null)
            {
                // GetBaseException returns the innermost exception. If that is not an
                // HttpException, the result is null and the error is only traced below.
                exception = exception.GetBaseException() as HttpException;
            }
            
            //Clear the exception, in a timely manner, to prevent repeated notifications of the same error.
            if (exception != null && exception.GetHttpCode() == (int)HttpStatusCode.Unauthorized)
            {                 
                HttpContext.Current.ClearError();
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                HttpContext.Current.Response.StatusDescription = HttpStatusCode.Unauthorized.ToString();
                // Response.End stops the pipeline, so no later handler changes the 401.
                HttpContext.Current.Response.End();
            }
            else if (exception != null && exception.GetHttpCode() == (int)HttpStatusCode.Forbidden)
            {
                //if the user is not logged in the attempt to redirect to the login screen
                if (PulseContext.Current.SecurityContext.IsAnonymous)
                {
                    HttpContext.Current.ClearError();
                    HttpContext.Current.Response.Clear();
                    if (string.Equals(HttpContext.Current.Request["mode"], "embed", StringComparison.InvariantCultureIgnoreCase))
                    {
                        HttpContext.Current.Response.Redirect(AuthorizationModule.GetLoginUrl());
                    }
                    else
                    {
                        // Embedded requests get a plain 302 to the login url. Other requests go
                        // through Ajax.RedirectTop.
                        Ajax.RedirectTop(AuthorizationModule.GetLoginUrl());
                    }
                }
                else
                {
                    //the user is unauthorized
                    HttpContext.Current.ClearError();
                    HttpContext.Current.Response.Clear();
                    HttpContext.Current.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                    // The status code stays 403, and only the description text reads
                    // "Unauthorized".
                    HttpContext.Current.Response.StatusDescription = "Unauthorized";
                    HttpContext.Current.Response.End();
                }
            }
            else if (exception != null && exception.GetHttpCode() == (int)HttpStatusCode.NotModified)
            {
                //handle not modified pages properly
                HttpContext.Current.ClearError();
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = (int)HttpStatusCode.NotModified;
                HttpContext.Current.Response.StatusDescription = "Not Modified";
                // CompleteRequest skips straight to EndRequest without ending the thread. A 304 is
                // not a 302, so the ajax rewrite there leaves it alone.
                CompleteRequest();
            }
            else
            {
                // The error is traced but not cleared, so ASP.NET's own error handling still runs.
                if (HttpContext.Current.Error != null)
                    Diag.Utility.Trace(System.Diagnostics.TraceEventType.Error, (int)Diag.TraceIds.Exception, HttpContext.Current.Error);
            }
        }

        protected void Session_Start()
        {
            // This will cause a session to be created for this client if one 
            // does not already exist.
            Session.Add("wl_Session_started", true);
        }

        protected void Application_End()
        {
            Backend.Stop();
        }

        protected void Application_Start()
        {
            Backend.Start();

            AreaRegistration.RegisterAllAreas();

            // The chat connection is mapped before RegisterRoutes. Otherwise "{prefix}/{handle}"
            // would claim "chat/x".
            RouteTable.Routes.MapConnection<PulseConnection>("chat", "chat/{*operation}");

            RegisterRoutes(RouteTable.Routes);
        }
    }
}
