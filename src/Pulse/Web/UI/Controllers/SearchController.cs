/*
 * Serves the search pages. Words and Messages pass the raw "p" query value to their views as
 * SearchText. WordsRss also runs the activity lookup and passes the results and configuration
 * settings as the model. Each action checks the current security context first and throws a 403
 * HttpException if the check fails: Words and WordsRss require public-content access, and Messages
 * only requires a caller who is not anonymous. Output caching is off, so every request runs the
 * action.
 */
using System.Web;
using System.Web.Mvc;

namespace Pulse.Web.UI.Controllers
{
	[HandleError]
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
	public class SearchController : Controller
	{
		/// <summary>
		/// Request validation is off so that search text with markup-like characters reaches the
		/// action instead of being rejected.
		/// </summary>
		[ValidateInput(false)]
		public ActionResult Words()
		{
			if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
			{
				throw new HttpException(403, "Forbidden");
			}

			ViewData["SearchText"] = Request.QueryString["p"];
			
			return View();
		}

        [ValidateInput(false)]
		public ActionResult WordsRss()
        {
            if (!PulseContext.Current.SecurityContext.CanViewPublicContent)
            {
                throw new HttpException(403, "Forbidden");
            }

		    var keyword = Request.QueryString["p"];
            // The search runs only for keywords of two or more characters, scoped to the current
            // account. Null or one-character input gives a null model: "a" yields null, while "ab"
            // queries the activity cache.
            var searchResults = keyword != null && keyword.Length > 1 ? Backend.Current.Activities.Cache.FindActivities(PulseContext.Current.SecurityContext.Account, keyword) : null;

            ViewData["SearchText"] = keyword;
            ViewData["Settings"] = PulseConfiguration.Current.GetSettings();

            return View(searchResults);
		}
		
		[ValidateInput(false)]
		public ActionResult Messages()
		{
			if (PulseContext.Current.SecurityContext.IsAnonymous)
			{
				throw new HttpException(403, "Forbidden");
			}

			ViewData["SearchText"] = Request.QueryString["p"];
			
			return View();
		}
	}
}
