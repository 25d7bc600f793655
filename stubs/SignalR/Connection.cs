// Stand-in for SignalR 0.5 (see README.md): the messages of one connection type, which its clients receive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SignalR
{
    public class Connection
    {
        private const int Kept = 1000;
        private readonly List<Message> messages = new List<Message>();
        private long lastMessageId;

        /// <summary>Sends a value to every client of the connection but the excluded connection ids.</summary>
        public void Broadcast(object value, params string[] excludeConnectionIds)
        {
            lock (messages)
            {
                messages.Add(new Message { Id = ++lastMessageId, Value = value, Exclude = excludeConnectionIds });
                if (messages.Count > Kept)
                    messages.RemoveAt(0);
                Monitor.PulseAll(messages);
            }
        }

        internal long LastMessageId
        {
            get { lock (messages) return lastMessageId; }
        }

        /// <summary>Waits up to timeout for messages after messageId, returns those meant for connectionId and moves messageId to the last one.</summary>
        internal List<object> Receive(string connectionId, ref long messageId, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            TimeSpan remaining;
            lock (messages)
            {
                while (lastMessageId == messageId && (remaining = deadline - DateTime.UtcNow) > TimeSpan.Zero)
                    Monitor.Wait(messages, remaining);
                var after = messageId;
                messageId = lastMessageId;
                return messages.Where(m => m.Id > after && !m.Exclude.Contains(connectionId)).Select(m => m.Value).ToList();
            }
        }

        private class Message
        {
            public long Id;
            public object Value;
            public string[] Exclude;
        }
    }
}
