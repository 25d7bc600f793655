using System.Web.Mvc;

namespace Pulse.Web.UI
{
    /// <summary>
    /// An OutputCache for requests only: MVC 3 refuses to run a child action under an OutputCache with NoStore.
    /// </summary>
    public class RequestOutputCacheAttribute : OutputCacheAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (!filterContext.IsChildAction)
                base.OnActionExecuting(filterContext);
        }
    }
}
