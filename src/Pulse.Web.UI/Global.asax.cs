/*
 * Maps URLs to controller actions. Routing tries routes in the order they are added and takes the
 * first match, so fixed paths are added before patterns and the single-segment handle route is
 * added last. Constraints narrow what a segment may hold, so a URL rejected by one route falls
 * through to a broader one.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace Pulse.Web.UI
{
    public partial class MvcApplication
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            // MVC matches a route constraint against the whole segment, so this accepts only a
            // hyphenated GUID: eight hex digits, three groups of four, then twelve.
            var guidPattern = @"[0-9a-fA-F]{8}-([0-9a-fA-F]{4}-){3}[0-9a-fA-F]{12}";

            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute("Root", "", new { controller = "Common", action = "Frame" });
            routes.MapRoute("FederatedLoginReturn", "Login/Federated/Return", new { controller = "Common", action = "FederatedLoginReturn" });
            routes.MapRoute("Login", "Login", new { controller = "Common", action = "Login" });
            routes.MapRoute("Authorize", "Authorize", new { controller = "Common", action = "Authorize" });
            routes.MapRoute("OpenIdLoginReturn", "OpenIdLoginReturn", new { controller = "Common", action = "OpenIdLoginReturn" });
            routes.MapRoute("Register", "Register", new { controller = "Common", action = "Register" });
            routes.MapRoute("EmbedPage", "embed", new { controller = "Streams", action = "LocatePageEmbed" });
            // The bare "embed" path is taken by EmbedPage above, so only paths below it reach this
            // route.
            routes.MapRoute("Embed", "embed/{*pathInfo}", new { controller = "Common", action = "Embed" });
            // "E/404" goes to Index with id 404; "E/Foo" fails the constraint and falls to
            // ErrorAction with action Foo.
            routes.MapRoute("ErrorCode", "E/{id}", new { controller = "Error", action = "Index" }, new { id = "401|403|404|500" });
            routes.MapRoute("ErrorAction", "E/{action}", new { controller = "Error" });
            routes.MapRoute("Developers", "developers/{action}", new { controller = "Help", action = "Index" });
            routes.MapRoute("MyRss", "streams/my/rss", new { controller = "Streams", action = "MyRss" });
            routes.MapRoute("StreamActivity", "streams/{id}/activities/{activityId}", new { controller = "Streams", action = "Activity" }, new { id = guidPattern, activityId = guidPattern });
            // Besides a GUID, the id may be "my"; "streams/my/rss" is already taken by MyRss.
            routes.MapRoute("Stream", "streams/{id}/{action}", new { controller = "Streams" }, new { id = "my|" + guidPattern });
            routes.MapRoute("Streams", "streams/{action}", new { controller = "Streams", action = "Index" });
            routes.MapRoute("Videos", "services/public/streams/{streamId}/videos/{id}", new { controller = "Image", action = "DownloadVideo" });
            // The controller list keeps paths such as "tags/x" or "alice" out of this route, so
            // they fall through to the locate routes below.
            routes.MapRoute("Default", "{controller}/{action}/{id}", new { action = "Index", id = UrlParameter.Optional },
                new { controller = "Common|Fragments|Settings|Reports|Search|Error|Help|Image" });
            routes.MapRoute("LocateTag", "tags/{handle}", new { controller = "Streams", action = "LocateTag" });
            routes.MapRoute("LocatePage", "groups/{handle}", new { controller = "Streams", action = "LocatePage" });
            routes.MapRoute("LocateEmbedWithPrefix", "{prefix}/{handle}/embed", new { controller = "Streams", action = "LocateEmbedWithPrefix" });
            routes.MapRoute("LocateWithPrefix", "{prefix}/{handle}", new { controller = "Streams", action = "LocateWithPrefix" });
            // A single segment that matched nothing above, such as "alice", is treated as a
            // handle; "Settings" never gets here, because Default takes it.
            routes.MapRoute("Locate", "{handle}", new { controller = "Streams", action = "Locate" });
        }
    }
}
