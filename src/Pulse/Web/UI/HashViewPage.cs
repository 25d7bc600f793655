using System;
using System.Web.Mvc;

namespace Pulse.Web.UI
{
    /// <summary>
    /// A "hash" view: loaded into the shell with ajax=true, it renders with the Hash twin of its master
    /// (~/Views/Shared/HashX.master for ~/Views/Shared/X.master). A script block's OnPreInit can't do this here:
    /// Mono drops the script blocks of the views that MVC's ViewTypeParserFilter parses.
    /// </summary>
    public class HashViewPage : ViewPage
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // The ajax test is case-sensitive. Replace changes every "/Shared/" in the path; a
            // master outside /Shared/ is kept as it is.
            if (Request.QueryString["ajax"] == "true")
                MasterPageFile = MasterPageFile.Replace("/Shared/", "/Shared/Hash");
        }
    }
}
