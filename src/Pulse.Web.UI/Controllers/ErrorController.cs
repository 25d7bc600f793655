/*
 * Serves the error pages and account and status notices. Each action just renders its view, and
 * Index picks an error view from a code in the URL.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace Pulse.Web.UI.Controllers
{
    public class ErrorController : Controller
    {
        public ActionResult Index(string id)
        {
            // The view name is "E" plus the code, so id "404" renders E404 and a missing id falls
            // back to E500.
            return View("E" + (id ?? "500"));
        }

        public ActionResult NoAccount()
        {
            return View();
        }

        public ActionResult AdminRequired()
        {
            return View();
        }

        public ActionResult E401()
        {
            return View();
        }

        public ActionResult Upgrading()
        {
            return View();
        }

        public ActionResult E403()
        {
            return View();
        }

        public ActionResult E404()
        {
            return View();
        }

        public ActionResult E500()
        {
            return View();
        }
    }
}
