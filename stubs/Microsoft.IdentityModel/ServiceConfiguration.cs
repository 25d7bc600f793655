// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel.dll, see README.md): the settings of token handling.
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Tokens;

namespace Microsoft.IdentityModel.Configuration
{
    public class ServiceConfiguration
    {
        /// <summary>
        /// Reads no configuration file, unlike WIF's parameterless constructor, which loads the
        /// microsoft.identityModel section; other settings stay unset.
        /// </summary>
        public ServiceConfiguration()
        {
            SecurityTokenHandlers = new SecurityTokenHandlerCollection(this);
            ClaimsAuthenticationManager = new ClaimsAuthenticationManager();
        }

        public AudienceRestriction AudienceRestriction { get; set; }
        public IssuerNameRegistry IssuerNameRegistry { get; set; }
        public System.ServiceModel.Security.X509CertificateValidationMode CertificateValidationMode { get; set; }
        public System.IdentityModel.Selectors.X509CertificateValidator CertificateValidator { get; set; }
        public System.Security.Cryptography.X509Certificates.X509RevocationMode RevocationMode { get; set; }
        public System.Security.Cryptography.X509Certificates.StoreLocation TrustedStoreLocation { get; set; }
        public SecurityTokenHandlerCollection SecurityTokenHandlers { get; private set; }
        public ClaimsAuthenticationManager ClaimsAuthenticationManager { get; set; }
    }
}
