// Stand-in for SignalR 0.5 (see README.md): the base class of a connection that clients reach over HTTP.
using System;
using System.Web;

namespace SignalR
{
    public abstract class PersistentConnection
    {
        public virtual void ProcessRequest(HttpContextBase context)
        {
            throw new NotImplementedException();
        }
    }
}
