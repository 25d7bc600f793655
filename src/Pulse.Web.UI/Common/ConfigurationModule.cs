using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Pulse.Web.UI {
	public class ConfigurationModule : IHttpModule {

		public void Dispose() {
			// nothing to do
		}

		public void Init(HttpApplication context) {
			context.PreRequestHandlerExecute += new EventHandler(context_PreRequestHandlerExecute);
		}

		void context_PreRequestHandlerExecute(object sender, EventArgs e) {

			// If this is not an MVC request, continue on
			if (HttpContext.Current.Handler as MvcHandler == null) return;

			var controller = (string)HttpContext.Current.Request.RequestContext.RouteData.Values["controller"];

			// These controllers has no dependencies on the db or settings so leave them be
			if (String.Compare(controller, "Settings", true) == 0) return;
			if (String.Compare(controller, "Common", true) == 0) return;
			if (String.Compare(controller, "Fragments", true) == 0) return;

			if (PulseConfiguration.Current.ConnectionString == null || PulseConfiguration.Current.QueueConnectionString == null) {
				Ajax.RedirectTop("~/Settings/InitialConfig?ajax=true");
				return;
			}

			var settings = PulseConfiguration.Current.GetSettings();
			if (settings.AuthenticationProviders == null) {
				Ajax.RedirectTop("~/Settings/InitialConfig?ajax=true");
			}
			
		}

	}
}
