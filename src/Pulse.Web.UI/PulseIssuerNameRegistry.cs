/*
 * Names a token's issuer for the federation module. Only an X.509 token whose certificate
 * thumbprint equals the provider's configured thumbprint, compared ignoring case, yields the
 * provider's issuer name. Any other token, including tokens of other types, gets null.
 */
using System;
using System.IdentityModel.Tokens;
using Microsoft.IdentityModel.Tokens;

namespace Pulse.Web.UI
{
    public class PulseIssuerNameRegistry : IssuerNameRegistry
    {
        private FederatedAuthenticationProviderDescription _authProvider;

        public PulseIssuerNameRegistry(FederatedAuthenticationProviderDescription authProvider)
        {
            _authProvider = authProvider;
        }

        public override string GetIssuerName(SecurityToken securityToken)
        {
            X509SecurityToken x509token = securityToken as X509SecurityToken;
            if (x509token != null)
            {
                string thumbprint = x509token.Certificate.Thumbprint;
                if (string.Compare(thumbprint, _authProvider.IssuerCertThumbprint, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return _authProvider.IssuerName;
                }
            }
            return null;
        }
    }
}
