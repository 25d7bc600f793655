// Stand-in for SignalR 0.5 (see README.md): the base class of a connection that clients reach over HTTP.
// Its own small protocol under the route's {*operation}: GET negotiate answers a new connection id and the last
// message id; POST send?connectionId=ID with the form field data hands data to OnReceived; GET poll is long polling.
using System;
using System.Collections.Concurrent;
using System.Web;
using System.Web.Script.Serialization;
using SignalR.Transports;

namespace SignalR
{
    public abstract class PersistentConnection
    {
        private static readonly ConcurrentDictionary<Type, Connection> connections = new ConcurrentDictionary<Type, Connection>();

        protected PersistentConnection()
        {
            Connection = connections.GetOrAdd(GetType(), type => new Connection());
        }

        protected Connection Connection { get; private set; }

        protected virtual bool AuthorizeRequest(HttpContextBase context)
        {
            return true;
        }

        protected virtual void OnReceived(HttpContextBase context, string connectionId, string data)
        {
        }

        protected virtual void OnError(Exception error)
        {
        }

        public virtual void ProcessRequest(HttpContextBase context)
        {
            if (!AuthorizeRequest(context))
            {
                context.Response.StatusCode = 403;
                return;
            }
            try
            {
                switch ((string)context.Request.RequestContext.RouteData.Values["operation"])
                {
                    case "negotiate":
                        Write(context, new { ConnectionId = Guid.NewGuid().ToString(), MessageId = Connection.LastMessageId });
                        break;
                    case "send":
                        OnReceived(context, context.Request.QueryString["connectionId"], context.Request.Form["data"]);
                        break;
                    case "poll":
                        new LongPollingTransport(Connection).ProcessRequest(context);
                        break;
                    default:
                        context.Response.StatusCode = 404;
                        break;
                }
            }
            catch (Exception error)
            {
                OnError(error);
                context.Response.StatusCode = 500;
            }
        }

        internal static void Write(HttpContextBase context, object value)
        {
            context.Response.ContentType = "application/json";
            context.Response.Write(new JavaScriptSerializer().Serialize(value));
        }
    }
}
