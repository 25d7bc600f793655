using System;

namespace Pulse.Backend
{
    /// <summary>
    /// The account that makes the request, or none for an anonymous request.
    /// </summary>
    public class SecurityContext
    {
        public SecurityContext(Account account)
        {
            Account = account;
        }

        public Account Account { get; private set; }
        public Account RequestSigner { get; set; }
        public bool IsAdministrator { get; set; }

        public bool IsAnonymous
        {
            get { return Account == null; }
        }

        public bool CanViewPublicContent
        {
            get { return Account != null && Pulse.Web.Backend.Current.Accounts.CanViewPublicContent(Account); }
        }

        public bool Is(IFeed feed)
        {
            return Account != null && feed != null && feed.FeedId == Account.FeedId;
        }
    }

    public class FeedContext
    {
        public FeedContext(IFeed myFeed)
        {
            MyFeed = myFeed;
        }

        public IFeed MyFeed { get; private set; }
    }
}
