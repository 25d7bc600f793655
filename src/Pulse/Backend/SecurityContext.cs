using System;

namespace Pulse.Backend
{
    /// <summary>
    /// The account that makes the request; an anonymous request has an empty account (and feed) of its own.
    /// </summary>
    public class SecurityContext
    {
        public SecurityContext(Account account)
        {
            IsAnonymous = account == null;
            Account = account ?? new Account();
        }

        public Account Account { get; private set; }
        public Account RequestSigner { get; set; }
        public bool IsAdministrator { get; set; }

        public bool IsAnonymous { get; private set; }

        public bool CanViewPublicContent
        {
            get { return !IsAnonymous && Pulse.Web.Backend.Current.Accounts.CanViewPublicContent(Account); }
        }

        public bool Is(IFeed feed)
        {
            return !IsAnonymous && feed != null && feed.FeedId == Account.FeedId;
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
