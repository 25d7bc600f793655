using Microsoft.IdentityModel.Claims;

namespace Pulse.Web.UI
{
    /// <summary>
    /// Holds the result of a WS-Federation passive federation request (SignIn)
    /// </summary>
    public class SignInResult
    {
        /// <summary>
        /// Gets the identity created by the WS-Federation Passive request
        /// </summary>
        public IClaimsPrincipal Principal { get; private set; }

        /// <summary>
        /// Gets the operational context of the WS-Federation Passive request.
        /// </summary>
        public FederationPassiveOperationContext Context { get; private set; }

        /// <summary>
        /// Initializes a new instance of the SignInResult class
        /// </summary>
        /// <param name="principal"></param>
        /// <param name="context"></param>
        public SignInResult(IClaimsPrincipal principal, FederationPassiveOperationContext context)
        {
            // Both values are stored exactly as given, with no null check. The private setters
            // keep a result unchanged after construction.
            Principal = principal;
            Context = context;
        }
    }
}
