using System.Web.Mvc;

namespace Pulse.Web.UI {

	public static class Ajax {

		public static ActionResult RedirectResult(string url) {
			// For ajax requests, the request URL will be prefixed with #!'. We cannot send a redirect response because
			// this is a hack to force javascripts to re-evaluate by redirecting back to the same page. 
			if (System.Web.HttpContext.Current.Request["ajax"] == "true") {
				// We are serving a page from within a url that is an ajax pass thru. The # url must be removed
				// before we can redirect off-site
				url = url.Replace("~/", "~/#!"); // the # is a place-marker for use on the client javascript.  Has to come out before we send the response to the client
				url = HttpHelpers.ResolveSiteUrl(url);
				return new ContentResult { Content = @"<html><head><script type='text/javascript'>window.location = '" + url + @"';</script></head></html>", ContentType = "text/html" };
			}
			// If this is embedded, we need to do a top-level redirec
			else if (System.Web.HttpContext.Current.Request["mode"] == "embed") {
				url = HttpHelpers.ResolveSiteUrl(url);
				return new ContentResult { Content = @"<html><head><script type='text/javascript'>window.open('" + url + @"', '_top');</script></head></html>", ContentType = "text/html" };
			}
			else
				return new RedirectResult(url.Replace("~/", "~/#!"));
		}

		public static void RedirectTop(string url) {
			if (System.Web.HttpContext.Current.Request["mode"] == "embed" || System.Web.HttpContext.Current.Request["ajax"] == "true") {
				url = HttpHelpers.ResolveSiteUrl(url);
				System.Web.HttpContext.Current.Response.ContentType = "text/html";
				System.Web.HttpContext.Current.Response.Write(@"<html><head><script type='text/javascript'>window.open('" + url + @"', '_top');</script></head></html>");
				System.Web.HttpContext.Current.Response.End();
			}
			else
				System.Web.HttpContext.Current.Response.Redirect(url.Replace("~/", "~/#!"));
		}

	}
}
