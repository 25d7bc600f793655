/*
 * Renders the help page through the default view for Index.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;

namespace Pulse.Web.UI.Controllers
{
    public class HelpController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
