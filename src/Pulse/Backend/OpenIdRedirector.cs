using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Nordetra.Identity.Synchronization;

namespace Pulse.Backend
{
    /// <summary>
    /// Signs in through an OpenID 2.0 provider: sends the browser to it and checks the assertion it sends back.
    /// </summary>
    public class OpenIdRedirector
    {
        private const string OpenIdNamespace = "http://specs.openid.net/auth/2.0";
        private const string IdentifierSelect = "http://specs.openid.net/auth/2.0/identifier_select";

        /// <summary>
        /// Shared by every instance for the life of the process, so a nonce accepted once is
        /// refused afterwards whichever redirector sees it again.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> usedNonces = new ConcurrentDictionary<string, bool>();
        private readonly string providerEndpoint;

        public OpenIdRedirector(string providerEndpoint)
        {
            this.providerEndpoint = providerEndpoint;
        }

        /// <summary>
        /// Sends a checkid_setup request, whose answer returns to returnUrl (a path of this site), and ends the response.
        /// </summary>
        public void Redirect(HttpContext context, string returnUrl)
        {
            var request = new NameValueCollection
            {
                { "openid.ns", OpenIdNamespace },
                { "openid.mode", "checkid_setup" },
                { "openid.claimed_id", IdentifierSelect },
                { "openid.identity", IdentifierSelect },
                { "openid.return_to", new Uri(context.Request.Url, returnUrl).ToString() },
                { "openid.realm", new Uri(context.Request.Url, VirtualPathUtility.ToAbsolute("~/")).ToString() }
            };
            // Keys are literal and need no encoding; NameValueCollection keeps insertion order, so
            // the parameters go out in the order listed above.
            var query = string.Join("&", request.AllKeys.Select(key => key + "=" + HttpUtility.UrlEncode(request[key])));
            // Appends with "&" when the configured endpoint already carries a query string.
            // Redirect(url) also ends the response.
            context.Response.Redirect(providerEndpoint + (providerEndpoint.Contains("?") ? "&" : "?") + query);
        }

        /// <summary>
        /// Asks the provider (check_authentication) whether it made the positive assertion of this request, which must
        /// return to this address and carry a nonce not seen before; if so, info.Id is the claimed identifier.
        /// </summary>
        public bool ProcessAuthenticationResponse(HttpContext context, out UserInfo info)
        {
            info = null;
            var response = context.Request.QueryString;
            Uri returnTo;
            // Only scheme, host, port and path of return_to must match this request; its query
            // string is not compared.
            if (response["openid.mode"] != "id_res" || !Uri.TryCreate(response["openid.return_to"], UriKind.Absolute, out returnTo)
                || returnTo.GetLeftPart(UriPartial.Path) != context.Request.Url.GetLeftPart(UriPartial.Path))
                return false;

            // Every openid.* field goes back unchanged and only the mode is switched, so the
            // provider checks the signature over exactly what it sent.
            var verification = new NameValueCollection();
            foreach (var key in response.AllKeys.Where(key => key != null && key.StartsWith("openid.")))
                verification[key] = response[key];
            verification["openid.mode"] = "check_authentication";
            string answer;
            using (var client = new WebClient())
            {
                answer = Encoding.UTF8.GetString(client.UploadValues(providerEndpoint, verification));
            }
            // The answer is key:value lines. The nonce is recorded only after the provider
            // confirms, so a rejected assertion does not use up its nonce.
            if (!answer.Split('\n').Any(line => line.Trim() == "is_valid:true")
                || response["openid.response_nonce"] == null || !usedNonces.TryAdd(response["openid.response_nonce"], true))
                return false;

            info = new UserInfo { Id = response["openid.claimed_id"] };
            return true;
        }
    }
}
