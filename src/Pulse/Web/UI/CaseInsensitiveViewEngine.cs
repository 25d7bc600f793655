/*
 * Replaces the MVC view engines with a Web Forms engine that finds view files by matching each
 * path segment against the disk without regard to case. Register runs before the application
 * starts, through the assembly attribute. FileExists and both view creation methods go through
 * resolve, which returns the path as spelled on disk, or null.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;

[assembly: PreApplicationStartMethod(typeof(Pulse.Web.UI.CaseInsensitiveViewEngine), "Register")]

namespace Pulse.Web.UI
{
    /// <summary>
    /// Finds views whatever the case of the URL they are reached by (the hash navigation lowercases paths), as on Windows.
    /// </summary>
    public class CaseInsensitiveViewEngine : WebFormViewEngine
    {
        public static void Register()
        {
            // Clearing first drops the default engines, so only this engine looks for views.
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new CaseInsensitiveViewEngine());
        }

        protected override bool FileExists(ControllerContext controllerContext, string virtualPath)
        {
            return resolve(virtualPath) != null;
        }

        protected override IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath)
        {
            return base.CreateView(controllerContext, resolve(viewPath) ?? viewPath, masterPath);
        }

        protected override IView CreatePartialView(ControllerContext controllerContext, string partialPath)
        {
            return base.CreatePartialView(controllerContext, resolve(partialPath) ?? partialPath);
        }

        private static string resolve(string virtualPath)
        {
            string directory = HostingEnvironment.MapPath("~/"), path = "~";
            // Expects a path starting with "~/": for "~/views/home/index.aspx" with
            // Views/Home/Index.aspx on disk, the segments resolve one by one to
            // "~/Views/Home/Index.aspx".
            foreach (var segment in virtualPath.Substring(2).Split('/'))
            {
                var entry = Directory.GetFileSystemEntries(directory).FirstOrDefault(x => string.Equals(Path.GetFileName(x), segment, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                    return null;
                directory = entry;
                path += "/" + Path.GetFileName(entry);
            }
            return path;
        }
    }
}
