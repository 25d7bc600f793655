// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel.dll, see README.md): the checks of a SAML 1.1 token.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Configuration;

namespace Microsoft.IdentityModel.Tokens
{
    public class AudienceRestriction
    {
        public AudienceRestriction(AudienceUriMode audienceMode)
        {
            AudienceMode = audienceMode;
            AllowedAudienceUris = new List<Uri>();
        }

        public AudienceUriMode AudienceMode { get; private set; }
        public List<Uri> AllowedAudienceUris { get; private set; }
    }

    public abstract class IssuerNameRegistry
    {
        public abstract string GetIssuerName(SecurityToken securityToken);
    }

    /// <summary>
    /// A SAML 1.1 assertion as the issuer sent it; its signature is checked by SecurityTokenHandlerCollection.ValidateToken.
    /// </summary>
    public class Saml11SecurityToken : SecurityToken
    {
        public const string Namespace = "urn:oasis:names:tc:SAML:1.0:assertion";

        private readonly string id;
        private readonly DateTime validFrom = DateTime.MinValue;
        private readonly DateTime validTo = DateTime.MaxValue;

        public Saml11SecurityToken(XmlElement assertion)
        {
            Assertion = assertion;
            id = assertion.GetAttribute("AssertionID");
            var conditions = assertion["Conditions", Namespace];
            if (conditions != null && conditions.HasAttribute("NotBefore"))
                validFrom = XmlConvert.ToDateTime(conditions.GetAttribute("NotBefore"), XmlDateTimeSerializationMode.Utc);
            if (conditions != null && conditions.HasAttribute("NotOnOrAfter"))
                validTo = XmlConvert.ToDateTime(conditions.GetAttribute("NotOnOrAfter"), XmlDateTimeSerializationMode.Utc);
        }

        public XmlElement Assertion { get; private set; }

        public override string Id
        {
            get { return id; }
        }

        public override ReadOnlyCollection<SecurityKey> SecurityKeys
        {
            get { return new List<SecurityKey>().AsReadOnly(); }
        }

        public override DateTime ValidFrom
        {
            get { return validFrom; }
        }

        public override DateTime ValidTo
        {
            get { return validTo; }
        }
    }

    /// <summary>
    /// Validates a SAML 1.1 token with the settings of its service configuration and returns its attributes as claims.
    /// </summary>
    public class SecurityTokenHandlerCollection
    {
        public static readonly TimeSpan MaxClockSkew = TimeSpan.FromMinutes(5);

        private readonly ServiceConfiguration configuration;

        public SecurityTokenHandlerCollection(ServiceConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Only SAML 1.1 tokens are accepted here, where WIF hands each token to whichever
        /// registered handler can validate its type.
        /// </summary>
        public ClaimsIdentityCollection ValidateToken(SecurityToken token)
        {
            var saml = token as Saml11SecurityToken;
            if (saml == null)
                throw new SecurityTokenException("Only SAML 1.1 tokens can be validated");
            var assertion = saml.Assertion;
            var namespaces = new XmlNamespaceManager(assertion.OwnerDocument.NameTable);
            namespaces.AddNamespace("saml", Saml11SecurityToken.Namespace);
            namespaces.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);

            // The signature covers this assertion and is made with the certificate it carries
            var signature = assertion.SelectSingleNode("ds:Signature", namespaces) as XmlElement;
            var certificateData = assertion.SelectSingleNode("ds:Signature/ds:KeyInfo/ds:X509Data/ds:X509Certificate", namespaces);
            if (signature == null || certificateData == null)
                throw new SecurityTokenValidationException("The assertion is not signed with an X509 certificate");
            var certificate = new X509Certificate2(Convert.FromBase64String(certificateData.InnerText));
            var signedXml = new AssertionSignedXml(assertion);
            signedXml.LoadXml(signature);
            if (signedXml.SignedInfo.References.Count != 1 || ((Reference)signedXml.SignedInfo.References[0]).Uri != "#" + saml.Id
                || !signedXml.CheckSignature(certificate, true))
                throw new SecurityTokenValidationException("The signature of the assertion is not valid");
            // Only a validator set in CertificateValidator checks the certificate in this stub;
            // CertificateValidationMode, RevocationMode and TrustedStoreLocation are not read,
            // while WIF builds a validator from them when none is set.
            if (configuration.CertificateValidator != null)
                configuration.CertificateValidator.Validate(certificate);

            var now = DateTime.UtcNow;
            if (now + MaxClockSkew < saml.ValidFrom || now - MaxClockSkew >= saml.ValidTo)
                throw new SecurityTokenValidationException("The assertion is not valid at this time");

            var restriction = configuration.AudienceRestriction;
            if (restriction != null && restriction.AudienceMode != AudienceUriMode.Never
                && !assertion.SelectNodes("saml:Conditions/saml:AudienceRestrictionCondition/saml:Audience", namespaces).Cast<XmlNode>()
                    .Any(audience => restriction.AllowedAudienceUris.Contains(new Uri(audience.InnerText.Trim()))))
                throw new SecurityTokenValidationException("The assertion is not meant for this audience");

            if (configuration.IssuerNameRegistry.GetIssuerName(new X509SecurityToken(certificate)) == null)
                throw new SecurityTokenValidationException("The issuer of the assertion is not trusted");

            // Only attribute statements become claims here; WIF's SAML 1.1 handler also adds
            // claims from the subject's name identifier and from the authentication statement.
            var claims = from attribute in assertion.SelectNodes("saml:AttributeStatement/saml:Attribute", namespaces).Cast<XmlElement>()
                         from value in attribute.SelectNodes("saml:AttributeValue", namespaces).Cast<XmlNode>()
                         select new Claim(attribute.GetAttribute("AttributeNamespace") + "/" + attribute.GetAttribute("AttributeName"), value.InnerText);
            return new ClaimsIdentityCollection { new ClaimsIdentity(claims, "Federation") };
        }

        /// <summary>SAML 1.1 names the signed element by its AssertionID attribute.</summary>
        private class AssertionSignedXml : SignedXml
        {
            public AssertionSignedXml(XmlElement assertion) : base(assertion)
            {
            }

            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                return document.SelectSingleNode("//*[@AssertionID='" + idValue + "']") as XmlElement ?? base.GetIdElement(document, idValue);
            }
        }
    }
}
