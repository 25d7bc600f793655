/*
 * Turns away requests that have no PulseContext or an anonymous one, wraps each payload a client
 * sends with the sender's display name, broadcasts it to every connection except the sender's, and
 * traces connection errors.
 */
using System;
using System.Diagnostics;
using System.Web;

namespace Pulse.Web.UI.SignalR
{
    /// <summary>
    /// The signed-in users' chat channel: what one connected client sends reaches the other connected clients.
    /// </summary>
    public class PulseConnection : global::SignalR.PersistentConnection
    {
        protected override bool AuthorizeRequest(HttpContextBase context)
        {
            return PulseContext.Current != null && !PulseContext.Current.SecurityContext.IsAnonymous;
        }

        protected override void OnReceived(HttpContextBase context, string connectionId, string data)
        {
            // PulseContext.Current is read here without a null check, so this depends on
            // AuthorizeRequest having already turned away requests that have no context.
            Connection.Broadcast(new { From = PulseContext.Current.SecurityContext.Account.DisplayName, Data = data }, connectionId);
        }

        protected override void OnError(Exception error)
        {
            Diag.Utility.Trace(TraceEventType.Error, (int)Diag.TraceIds.PulseConnection, error);
        }
    }
}
