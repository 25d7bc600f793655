/*
 * Carries out an OAuth 2 authorization request with the implicit grant. AuthorizationRequest reads
 * the parameters from the url, ValidateAuthorization checks the client and its redirect_uri, and
 * IsAccessGranted tells whether the signed-in account already allowed the client. GrantAccessToken
 * records the grant through the backend's access service and sends back a year-long forms
 * authentication ticket, while DenyAccessToken sends back an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;

namespace Pulse.Services.OAuth
{
    /// <summary>
    /// An OAuth 2 authorization request of a client app, read from the query of a url.
    /// </summary>
    public class AuthorizationRequest
    {
        public static AuthorizationRequest CreateFrom(Uri url)
        {
            var query = HttpUtility.ParseQueryString(url.Query);
            Guid clientId;
            // An absent or malformed client_id leaves Guid.Empty, and missing parameters come back
            // null from the parsed query.
            Guid.TryParse(query["client_id"], out clientId);
            return new AuthorizationRequest
            {
                client_id = clientId,
                redirect_uri = query["redirect_uri"],
                state = query["state"],
                scope = query["scope"],
                response_type = query["response_type"]
            };
        }

        public Guid client_id { get; set; }
        public string redirect_uri { get; set; }
        public string state { get; set; }
        public string scope { get; set; }
        public string response_type { get; set; }
    }

    public class AccessTokenErrorResponse
    {
        public string error { get; set; }
    }

    /// <summary>
    /// The implicit grant: the access token (a forms authentication ticket naming the account) goes back in the
    /// fragment of the client's redirect_uri.
    /// </summary>
    public class OAuthHandler
    {
        public void ValidateAuthorization(AuthorizationRequest request)
        {
            var client = Pulse.Web.Backend.Current.Access.GetClient(request.client_id);
            // The redirect_uri must equal the client's registered one exactly, by ordinal
            // comparison; any other value, or an unknown client, ends in a 400.
            if (client == null || request.redirect_uri != client.RedirectUri)
                throw new HttpException(400, "invalid_request");
        }

        public bool IsAccessGranted(AuthorizationRequest request)
        {
            // Needs PulseContext.Current set for the request, as AuthorizationModule does after
            // authentication.
            var securityContext = PulseContext.Current.SecurityContext;
            return !securityContext.IsAnonymous && Pulse.Web.Backend.Current.Access.IsAccessGranted(request.client_id, securityContext.Account.Id);
        }

        public void GrantAccessToken(AuthorizationRequest request, UserAccount account)
        {
            Pulse.Web.Backend.Current.Access.GrantAccess(request.client_id, account.Id);
            // 525600 minutes is 365 days; the ticket's name is the account id, the form that
            // AuthorizationModule parses.
            var accessToken = FormsAuthentication.Encrypt(new FormsAuthenticationTicket(account.Id.ToString(), false, 525600));
            HttpContext.Current.Response.Redirect(request.redirect_uri + "#access_token=" + Uri.EscapeDataString(accessToken) + "&state=" + Uri.EscapeDataString(request.state ?? ""));
        }

        public void DenyAccessToken(AuthorizationRequest request, AccessTokenErrorResponse error)
        {
            HttpContext.Current.Response.Redirect(request.redirect_uri + "#error=" + Uri.EscapeDataString(error.error) + "&state=" + Uri.EscapeDataString(request.state ?? ""));
        }
    }
}
