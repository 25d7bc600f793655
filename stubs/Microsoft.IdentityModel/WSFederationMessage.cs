// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel.dll, see README.md): the WS-Federation passive messages.
using System;
using System.Collections.Specialized;

namespace Microsoft.IdentityModel.Protocols.WSFederation
{
    public abstract class WSFederationMessage
    {
        public const string SignIn = "wsignin1.0";

        /// <summary>
        /// Reads a message from its wa, wresult and wctx parameters; only sign-in responses are understood here.
        /// </summary>
        public static WSFederationMessage CreateFromNameValueCollection(Uri baseUrl, NameValueCollection collection)
        {
            if (collection["wa"] != SignIn || string.IsNullOrEmpty(collection["wresult"]))
            {
                throw new InvalidOperationException(string.Format("Not a WS-Federation sign-in response: wa='{0}'", collection["wa"]));
            }
            return new SignInResponseMessage(baseUrl, collection["wresult"]) { Context = collection["wctx"] };
        }

        public Uri BaseUri { get; protected set; }
        public string Context { get; set; }
    }

    public class SignInResponseMessage : WSFederationMessage
    {
        public SignInResponseMessage(Uri baseUrl, string result)
        {
            BaseUri = baseUrl;
            Result = result;
        }

        /// <summary>The wresult parameter: the RequestSecurityTokenResponse of the issuer.</summary>
        public string Result { get; private set; }
    }
}
