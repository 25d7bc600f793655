/*
 * Checks the long-polling chat endpoints over HTTP. Two signed-in clients each negotiate a
 * connection, one posts a message, and the other's pending poll must return it. Anonymous
 * negotiate and send requests must get 403.
 */
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Pulse.Tests
{
    [Collection("Site")]
    public class ChatTests
    {
        private readonly Site site;

        public ChatTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void WhatOneSignedInUserSendsReachesTheOther()
        {
            site.CreateUser("chat-ann", "secret-1");
            site.CreateUser("chat-bob", "secret-2");
            HttpClient ann = site.SignIn("chat-ann", "secret-1"), bob = site.SignIn("chat-bob", "secret-2");
            string annPoll = negotiate(ann), bobPoll = negotiate(bob);

            // The receiver's poll starts before the send, so the request that is still pending is
            // the one that must deliver the message. Its result is read only after the send
            // returns.
            var received = bob.GetStringAsync(bobPoll);
            // The send URL is the poll URL with "poll" swapped for "send", so it keeps the
            // sender's connectionId and messageId.
            var sent = ann.PostAsync(annPoll.Replace("poll", "send"), Site.Form("data", "Hello Bob")).Result;

            Assert.Equal(HttpStatusCode.OK, sent.StatusCode);
            Assert.Contains("{\"From\":\"chat-ann\",\"Data\":\"Hello Bob\"}", received.Result);
            // The sender's own poll comes back with an empty Messages list, so the author does not
            // get the message back.
            Assert.Contains("\"Messages\":[]", ann.GetStringAsync(annPoll).Result);
        }

        [Fact]
        public void AnonymousRequestIsRefused()
        {
            Assert.Equal(HttpStatusCode.Forbidden, site.Get("/chat/negotiate").StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, site.Client.PostAsync("/chat/send", Site.Form("data", "Hi")).Result.StatusCode);
        }

        /// <summary>Connects a client; returns its poll url, from the last message on.</summary>
        private static string negotiate(HttpClient client)
        {
            var match = Regex.Match(client.GetStringAsync("/chat/negotiate").Result, "\"ConnectionId\":\"([^\"]+)\",\"MessageId\":(\\d+)");
            return "/chat/poll?connectionId=" + match.Groups[1].Value + "&messageId=" + match.Groups[2].Value;
        }
    }
}
