/*
 * Encodes and decodes the operation that a WS-Federation passive sign-in round trip was started
 * for: either a login or a registration carrying a code. ToString builds the context string
 * ("login", or "register-" followed by the code) that is sent with the redirect to the identity
 * provider. GetFromMessageContext reads it back from the "id" value of the sign-in response's
 * Context, parsed as a query string. Login is one shared instance created on first use, while each
 * registration gets a new instance.
 */
using System.Web;
using System.Text.RegularExpressions;
using System;
using Microsoft.IdentityModel.Protocols.WSFederation;

namespace Pulse.Web.UI
{
    public class FederationPassiveOperationContext
    {
        private static FederationPassiveOperationContext _login;

        /// <summary>
        /// The operation group takes only the literal "login" or "register-", and the code takes
        /// the rest, which may be empty. For example, "register-AB12" gives the code "AB12".
        /// "loginXY" also matches and is read as a login.
        /// </summary>
        static Regex contextPattern = new Regex(@"^(?<operation>login|register-)(?<registrationCode>.*)$");

        public FederationPassiveOperation Operation { get; private set; }
        public string RegistrationCode { get; private set; }

        private FederationPassiveOperationContext(FederationPassiveOperation operation, string registrationCode)
        {
            this.Operation = operation;
            this.RegistrationCode = registrationCode;
        }

        public static FederationPassiveOperationContext Login
        {
            get
            {
                if (_login == null)
                {
                    _login = new FederationPassiveOperationContext(FederationPassiveOperation.Login, null);
                }
                return _login;
            }
        }

        public static FederationPassiveOperationContext GetRegisterOperationContext(string registrationCode)
        {
            return new FederationPassiveOperationContext(FederationPassiveOperation.Register, registrationCode);
        }

        public static FederationPassiveOperationContext GetFromMessageContext(SignInResponseMessage message)
        {
            var nvc = HttpUtility.ParseQueryString(message.Context);

            // A missing "id" becomes "", which fails the match and ends in the "Could not parse"
            // exception.
            var m = contextPattern.Match(nvc["id"] ?? "");
            if (m.Success)
            {
                if (string.Compare(m.Groups["operation"].Value, "login", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return Login;
                }
                else if (string.Compare(m.Groups["operation"].Value, "register-", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return FederationPassiveOperationContext.GetRegisterOperationContext(m.Groups["registrationCode"].Value);
                }
                else
                {
                    throw new System.NotSupportedException(string.Format("Invalid operation in wctx: '{0}'", m.Groups["operation"].Value));
                }
            }
            else
            {
                throw new System.NotSupportedException(string.Format("Could not parse wctx: '{0}'", message.Context));
            }
        }

        public override string ToString()
        {
            switch (this.Operation)
            {
                case FederationPassiveOperation.Login:
                    return "login";
                case FederationPassiveOperation.Register:
                    // With a null code, this produces just "register-", which parses back as a
                    // registration with an empty code.
                    return string.Format("register-{0}", this.RegistrationCode);
                default:
                    throw new System.NotSupportedException();
            }
        }
    }
}
