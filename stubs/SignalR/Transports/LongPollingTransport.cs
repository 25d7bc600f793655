// Stand-in for SignalR 0.5 (see README.md): long polling over plain HTTP. GET poll?connectionId=ID&messageId=N
// answers, as soon as there are messages after N or after 30 seconds, {"MessageId": last, "Messages": [...]}.
using System;
using System.Web;

namespace SignalR.Transports
{
    public class LongPollingTransport
    {
        private static readonly TimeSpan timeout = TimeSpan.FromSeconds(30);
        private readonly Connection connection;

        public LongPollingTransport(Connection connection)
        {
            this.connection = connection;
        }

        public void ProcessRequest(HttpContextBase context)
        {
            long messageId;
            long.TryParse(context.Request.QueryString["messageId"], out messageId);
            var messages = connection.Receive(context.Request.QueryString["connectionId"], ref messageId, timeout);
            PersistentConnection.Write(context, new { MessageId = messageId, Messages = messages });
        }
    }
}
