/*
 * Just before an MVC handler runs, marks a notification as cleared when the request's "nid" query
 * value parses as a GUID. Empty or non-GUID values are ignored. A NotFoundPulseException from the
 * backend is swallowed, so the page still renders.
 */
using System;
using System.Web;
using Pulse.Client;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;

namespace Pulse.Web.UI
{
    public class NotificationModule : IHttpModule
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
            Guid nId;
            if (HttpContext.Current.Handler is MvcHandler && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["nid"]) && Guid.TryParse(HttpContext.Current.Request.QueryString["nid"], out nId))
            {
                try
                { 
                    Backend.Current.Activities.ClearNotification(nId, true);
                }
                catch(Pulse.Client.NotFoundPulseException){ }
            }
        }
    }

}
