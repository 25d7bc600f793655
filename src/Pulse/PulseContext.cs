/*
 * Stores the security and feed context of the caller, per request when there is an HTTP request
 * and per thread otherwise, so code below the web layer can read it through Current.
 */
using System;
using System.Web;
using Pulse.Backend;

namespace Pulse
{
    /// <summary>
    /// Who is making the current request: kept for the request in HttpContext.Items, else for the thread.
    /// </summary>
    public class PulseContext
    {
        /// <summary>
        /// A private object as the Items key, so no other code can read or overwrite the entry by
        /// chance.
        /// </summary>
        private static readonly object key = new object();

        [ThreadStatic]
        private static PulseContext threadContext;

        public PulseContext(SecurityContext securityContext, FeedContext feedContext)
        {
            SecurityContext = securityContext;
            FeedContext = feedContext;
        }

        public static PulseContext Current
        {
            get { return HttpContext.Current != null ? (PulseContext)HttpContext.Current.Items[key] : threadContext; }
        }

        public static void SetCurrentContext(PulseContext context)
        {
            if (HttpContext.Current != null)
                HttpContext.Current.Items[key] = context;
            else
                threadContext = context;
        }

        public SecurityContext SecurityContext { get; private set; }
        public FeedContext FeedContext { get; private set; }
    }
}
