// Stand-in for SignalR 0.5 (see README.md): maps a connection to an incoming-only route.
using System.Web;
using System.Web.Routing;

namespace SignalR.Hosting.AspNet.Routing
{
    public static class RouteExtensions
    {
        public static RouteBase MapConnection<T>(this RouteCollection routes, string name, string url) where T : PersistentConnection, new()
        {
            var route = new IncomingOnlyRoute(new Route(url, new ConnectionRouteHandler<T>()));
            routes.Add(name, route);
            return route;
        }

        private class IncomingOnlyRoute : RouteBase
        {
            private readonly Route route;

            public IncomingOnlyRoute(Route route)
            {
                this.route = route;
            }

            public override RouteData GetRouteData(HttpContextBase httpContext)
            {
                return route.GetRouteData(httpContext);
            }

            public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
            {
                return null;
            }
        }

        private class ConnectionRouteHandler<T> : IRouteHandler, IHttpHandler where T : PersistentConnection, new()
        {
            public IHttpHandler GetHttpHandler(RequestContext requestContext)
            {
                return this;
            }

            public bool IsReusable
            {
                get { return true; }
            }

            /// <summary>
            /// Each request is handled synchronously here, so a long poll holds its request thread
            /// for the whole wait. SignalR's own ASP.NET handler is asynchronous.
            /// </summary>
            public void ProcessRequest(HttpContext context)
            {
                new T().ProcessRequest(new HttpContextWrapper(context));
            }
        }
    }
}
