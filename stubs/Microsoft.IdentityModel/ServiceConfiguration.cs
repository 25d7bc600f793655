// Stand-in for an outside library that Pulse calls (see README.md): only the members the code uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Tokens;

namespace Microsoft.IdentityModel.Configuration
{
    public class ServiceConfiguration
    {
        public AudienceRestriction AudienceRestriction { get; set; }
        public IssuerNameRegistry IssuerNameRegistry { get; set; }
        public System.ServiceModel.Security.X509CertificateValidationMode CertificateValidationMode { get; set; }
        public System.IdentityModel.Selectors.X509CertificateValidator CertificateValidator { get; set; }
        public System.Security.Cryptography.X509Certificates.X509RevocationMode RevocationMode { get; set; }
        public System.Security.Cryptography.X509Certificates.StoreLocation TrustedStoreLocation { get; set; }
        public SecurityTokenHandlerCollection SecurityTokenHandlers { get; set; }
        public ClaimsAuthenticationManager ClaimsAuthenticationManager { get; set; }
    }
}
