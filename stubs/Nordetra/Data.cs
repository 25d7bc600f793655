// Stand-in for Nordetra.Data, the maker's framework (see README.md): its exception and the RabbitMQ URL parser.
using System;
using System.Web;

namespace Nordetra.Data
{
    public class ItemNotFoundException : Exception
    {
        public ItemNotFoundException(string message)
            : base(message)
        {
        }
    }

    public enum XHaPolicy
    {
        None,
        All,
    }

    public class RabbitMQUrlBuilder
    {
        public RabbitMQUrlBuilder(string connectionString)
        {
            var uri = new Uri(connectionString);
            Host = uri.Host;
            var userInfo = uri.UserInfo.Split(new[] { ':' }, 2);
            Username = Uri.UnescapeDataString(userInfo[0]);
            Password = userInfo.Length > 1 ? Uri.UnescapeDataString(userInfo[1]) : null;
            var policy = HttpUtility.ParseQueryString(uri.Query)["x-ha-policy"];
            XHaPolicy = string.Equals(policy, "all", StringComparison.OrdinalIgnoreCase) ? XHaPolicy.All : XHaPolicy.None;
        }

        public string Host { get; private set; }
        public XHaPolicy XHaPolicy { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
    }
}
