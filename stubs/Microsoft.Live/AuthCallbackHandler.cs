// Stand-in for the Windows Live ID OAuth WRAP helper for ASP.NET (Microsoft.Live, see README.md): the callback that
// Windows Live sends the browser back to, registered in Web.config.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Compilation;
using System.Web.Configuration;

namespace Microsoft.Live
{
    /// <summary>
    /// Hands the access token of the callback to the store provider named by the appSetting wll_authstoreprovider,
    /// then sends the browser to the appSetting wll_returnurl.
    /// </summary>
    public class AuthCallbackHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var accessToken = context.Request["wrap_access_token"];
            if (accessToken == null)
                throw new HttpException(400, "The callback carries no access token");

            var settings = WebConfigurationManager.AppSettings;
            var provider = (IAuthStoreProvider)Activator.CreateInstance(BuildManager.GetType(settings["wll_authstoreprovider"], true));
            provider.StoreToken(context, context.Request["uid"], new Dictionary<string, string> { { "AccessToken", accessToken } });
            context.Response.Redirect(settings["wll_returnurl"], false);
        }
    }
}
