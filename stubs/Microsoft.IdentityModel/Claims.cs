// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel.dll, see README.md): the claims model of a sign-in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.IdentityModel.Claims
{
    public interface IClaimsPrincipal : System.Security.Principal.IPrincipal
    {
        ClaimsIdentityCollection Identities { get; }
    }

    public class ClaimsPrincipal : IClaimsPrincipal
    {
        public const string RoleClaimType = "http://schemas.microsoft.com/ws/2008/06/identity/claims/role";

        public static ClaimsPrincipal CreateFromIdentities(ClaimsIdentityCollection identities)
        {
            return new ClaimsPrincipal { Identities = identities, Identity = identities.FirstOrDefault() };
        }

        public ClaimsIdentityCollection Identities { get; set; }
        public System.Security.Principal.IIdentity Identity { get; set; }

        public bool IsInRole(string role)
        {
            return Identities.Any(identity => identity.Claims.Any(claim => claim.ClaimType == RoleClaimType && claim.Value == role));
        }
    }

    public interface IClaimsIdentity : System.Security.Principal.IIdentity
    {
        ClaimCollection Claims { get; }
    }

    /// <summary>
    /// The identity made of the claims of a validated token; its name is its name claim.
    /// </summary>
    public class ClaimsIdentity : IClaimsIdentity
    {
        public const string NameClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";

        public ClaimsIdentity(IEnumerable<Claim> claims, string authenticationType)
        {
            Claims = new ClaimCollection();
            Claims.AddRange(claims);
            AuthenticationType = authenticationType;
        }

        public ClaimCollection Claims { get; private set; }
        public string AuthenticationType { get; private set; }

        public bool IsAuthenticated
        {
            // True whatever the authentication type in this stub, while WIF's ClaimsIdentity
            // counts as authenticated only when its AuthenticationType is not null or empty.
            get { return true; }
        }

        public string Name
        {
            get { return Claims.Where(claim => claim.ClaimType == NameClaimType).Select(claim => claim.Value).FirstOrDefault(); }
        }
    }

    public class ClaimsIdentityCollection : List<IClaimsIdentity>
    {
    }

    public class ClaimCollection : List<Claim>
    {
    }

    public class Claim
    {
        public Claim(string claimType, string value)
        {
            ClaimType = claimType;
            Value = value;
        }

        public string ClaimType { get; private set; }
        public string Value { get; private set; }
    }

    /// <summary>
    /// Lets the application change the incoming principal; this one keeps it as it is.
    /// </summary>
    public class ClaimsAuthenticationManager
    {
        public virtual IClaimsPrincipal Authenticate(string resourceName, IClaimsPrincipal incomingPrincipal)
        {
            return incomingPrincipal;
        }
    }
}
