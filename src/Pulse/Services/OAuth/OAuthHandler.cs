using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Pulse.Services.OAuth
{
    public class AuthorizationRequest
    {
        public static AuthorizationRequest CreateFrom(Uri url) { throw new NotImplementedException(); }
        public Guid client_id { get; set; }
    }

    public class AccessTokenErrorResponse
    {
        public string error { get; set; }
    }

    public class OAuthHandler
    {
        public void ValidateAuthorization(AuthorizationRequest request) { throw new NotImplementedException(); }
        public bool IsAccessGranted(AuthorizationRequest request) { throw new NotImplementedException(); }
        public void GrantAccessToken(AuthorizationRequest request, UserAccount account) { throw new NotImplementedException(); }
        public void DenyAccessToken(AuthorizationRequest request, AccessTokenErrorResponse error) { throw new NotImplementedException(); }
    }
}
