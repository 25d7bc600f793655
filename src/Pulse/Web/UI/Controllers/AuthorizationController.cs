/*
 * Handles an OAuth-style authorization endpoint: GET renders the view, while POST validates the
 * client id and redirect URI through OAuthHandler, then redirects back with the token and state in
 * the URL fragment.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.IdentityModel.Selectors;
using System.Web.UI;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Tokens.SAML11;
using Microsoft.IdentityModel.Protocols.WSTrust;
using System.ServiceModel.Security.Tokens;
using Pulse.Services.OAuth;

namespace Pulse.Web.UI.Controllers
{
	public class Authorization : Controller
	{
		public ActionResult Index()
		{
			return View();
		}

		[AcceptVerbs(HttpVerbs.Get | HttpVerbs.Post)]
		public ActionResult Authorize()
		{
			if (Request.HttpMethod == "GET")
			{
				var view = View();

				var clientId = Request["client_id"];
				var state = Request["state"];
				var redirectUri = Request["redirect_uri"];
				var scope = Request["scope"];

				return view;
			}
			else
			{
				string accessToken = "";

				var state = Request["state"];
				Guid clientId;
				// If client_id is missing or not a GUID, TryParse leaves clientId as Guid.Empty
				// and validation still runs.
				Guid.TryParse(Request["client_id"], out clientId);
				new OAuthHandler().ValidateAuthorization(new AuthorizationRequest { client_id = clientId, redirect_uri = Request["redirect_uri"] });
				
				// URL-encoding keeps an & or # inside state from splitting the fragment into extra
				// parameters.
				return Redirect(Request["redirect_uri"] + "#access_token=" + HttpUtility.UrlEncode(accessToken) + "&state=" + HttpUtility.UrlEncode(state));
			}
		}
	}
}
