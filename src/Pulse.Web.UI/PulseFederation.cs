/*
 * Drives WS-Federation passive sign-in against an external identity provider and serves the site's
 * federation metadata. Each call builds a fresh WSFederationAuthenticationModule from the site
 * settings and the provider description, so no module state carries between requests.
 * RedirectToIdentityProvider sends the browser to the issuer with the operation context as its
 * context string and the Login/Federated/Return address as the reply. SignIn later reads the
 * posted response, turns it into a token, validates it, and passes the identities through the
 * claims authentication manager. It then pairs the resulting principal with the decoded operation
 * context.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using System.Text;
using System.Web;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Protocols.WSFederation;
using Microsoft.IdentityModel.Tokens;
using Microsoft.IdentityModel.Web;

namespace Pulse.Web.UI
{
    public class PulseFederation
    {
        static WSFederationAuthenticationModule getConfiguredWSFAM(Settings settings, FederatedAuthenticationProviderDescription authProvider)
        {
            // configure ws federation infrastructure
            var wsfam = new WSFederationAuthenticationModule();
            wsfam.Issuer = authProvider.IssuerUrl;
            // Realm and allowed audience both come from SiteUrl. AudienceUriMode.Always applies
            // the audience check to every token, so tokens must name exactly this address.
            wsfam.Realm = getTargetScope(settings);
            wsfam.RequireHttps = true;

            // configure ws federation handling infrastructure
            wsfam.ServiceConfiguration = new ServiceConfiguration();
            wsfam.ServiceConfiguration.AudienceRestriction = new AudienceRestriction(AudienceUriMode.Always);
            wsfam.ServiceConfiguration.AudienceRestriction.AllowedAudienceUris.Add(new Uri(getTargetScope(settings)));
            // Issuer names are resolved by comparing the signing certificate's thumbprint with the
            // provider description.
            wsfam.ServiceConfiguration.IssuerNameRegistry = new PulseIssuerNameRegistry(authProvider);
            wsfam.ServiceConfiguration.CertificateValidationMode = X509CertificateValidationMode.None;
            wsfam.ServiceConfiguration.CertificateValidator = X509CertificateValidator.None;
            wsfam.ServiceConfiguration.RevocationMode = X509RevocationMode.Online;
            wsfam.ServiceConfiguration.TrustedStoreLocation = StoreLocation.LocalMachine;
            return wsfam;
        }

        static string getTargetScope(Settings settings)
        {
            return settings.SiteUrl;
        }

        static string getPassiveRequestorEndpoint(Settings settings)
        {
            var url = new StringBuilder(settings.SiteUrl);
            if (!url.ToString().EndsWith("/")) url.Append("/");
            url.Append("Login/Federated/Return");
            return url.ToString();
        }

        public static void RedirectToIdentityProvider(Settings settings, FederatedAuthenticationProviderDescription authProvider, FederationPassiveOperationContext context)
        {
            var wsfam = getConfiguredWSFAM(settings, authProvider);
            wsfam.RedirectToIdentityProvider(context.ToString(), getPassiveRequestorEndpoint(settings), false);
        }

        public static SignInResult SignIn(Settings settings, FederatedAuthenticationProviderDescription authProvider, HttpRequestBase request)
        {
            var wsfam = getConfiguredWSFAM(settings, authProvider);

            // extract the wsfed message
            var message = WSFederationMessage.CreateFromNameValueCollection(request.Url, request.Form) as SignInResponseMessage;

            SecurityToken token = wsfam.GetSecurityToken(message);

            // validate the token
            ClaimsIdentityCollection claimsIdentities = wsfam.ServiceConfiguration.SecurityTokenHandlers.ValidateToken(token);

            // allow the federation module to authenticate
            IClaimsPrincipal principal = wsfam.ServiceConfiguration.ClaimsAuthenticationManager.Authenticate(string.Empty, ClaimsPrincipal.CreateFromIdentities(claimsIdentities));

            // Decoding the context can still throw NotSupportedException here, after the token has
            // already been validated.
            return new SignInResult(principal, FederationPassiveOperationContext.GetFromMessageContext(message));
        }

        public static string FederationMetadata()
        {
            Settings settings;
            if (PulseConfiguration.Current.ConnectionString != null)
            {
                settings = Backend.Current.Settings.GetSettings();
                // The template receives the realm as {0} and the return endpoint as {1}. With no
                // connection string configured, the method returns an empty string instead.
                return string.Format(
                    FederationMetadataResources.Template,
                    getTargetScope(settings),
                    getPassiveRequestorEndpoint(settings)
                    );
            }
            return string.Empty;
        }
    }
}
