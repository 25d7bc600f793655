/*
 * Serves the site's entry points that work before or around sign-in: a JavaScript resource table,
 * sounds, frame and CSS views, password reset, OAuth consent, embedding, invite registration and
 * login through direct, Windows, federated, Live ID cookie and OpenId providers. Each successful
 * login path resolves a provider claim to an account with
 * Backend.Current.Accounts.GetLinkedAccount using the key "AccountProvider/Id", then issues a
 * forms-authentication cookie whose name is the account Id. Provider lists are read from the
 * current settings on every request. Form POST actions answer with an empty body on success and an
 * HTML error span or message text otherwise, while the other flows redirect.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web.Security;
using System.Security.Principal;
using System.Web.Mvc;
using System.Text;
using System.IO;
using Pulse.Services.OAuth;
using Pulse.Data;
using System.Net.Mail;
using Nordetra.Identity.Synchronization;
using System.Web;
using Microsoft.IdentityModel.Web;

namespace Pulse.Web.UI.Controllers {
	/// <summary>
	/// NoStore with a zero duration keeps every action here, including the resource script and
	/// login responses, out of the output cache.
	/// </summary>
	[OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
	public class CommonController : Controller {

		//
		// Service urls

		public ActionResult Resources() {
			// Emits a script that assigns an object literal to pulse.ui.resources; with two string
			// properties A="x" and B="y" the result is pulse.ui.resources = { 'A':'x' , 'B':'y' }.
			StringBuilder sb = new StringBuilder();
			sb.Append("pulse.ui.resources = {");

			// Only writing an entry clears this flag, so a comma goes between entries and never
			// before the first.
			bool first = true;
			foreach (PropertyInfo prop in typeof(Resources.Strings).GetProperties(BindingFlags.Public | BindingFlags.Static)) {
				// Static properties of any other type are skipped and add nothing to the literal.
				if (prop.PropertyType == typeof(string)) {
					if (!first)
						sb.Append(",");

					// Passing null reads the static property; Convert.ToString turns a null value
					// into an empty string.
					string value = Convert.ToString(prop.GetValue(null, null));
					// Both name and value are escaped so quotes, backslashes or line breaks cannot
					// end the single-quoted literals.
					sb.Append(" '" + HttpUtility.JavaScriptStringEncode(prop.Name) + "':'" + HttpUtility.JavaScriptStringEncode(value) + "' ");
					first = false;
				}
			}

			sb.Append("}");

			return Content(sb.ToString(), "text/javascript");
		}


		public ActionResult Sound(string name) {
			// The whole file is read into memory on each request; the name is used as the file
			// stem with ".mp3" appended.
			return new ResumingFileContentResult(System.IO.File.ReadAllBytes(Server.MapPath("~/content/sounds/" + name + ".mp3")), "audio/mp3");
		}

		public ActionResult Frame() {
			return View("Frame");
		}

		public ActionResult SiteCss() {
			return View("Site.Css");
		}

		//
		// Resets

		public ActionResult ForgotPassword() {
			return View("ForgotPassword");
		}

		public ActionResult ResetPassword() {
			// The reset form is shown only when a Ticket parameter is present; without one the
			// user goes to the site root.
			var ticket = Request["Ticket"];

			if (ticket == null) {
				return Redirect("~");
			}

			return View("ResetPassword");
		}

		[AcceptVerbs("POST")]
		[ActionName("ForgotPassword")]
		public ActionResult ForgotPasswordPost() {
			var userName = Request["txtUserName"];

			if (userName != null)
				userName = userName.Trim();

			// The login is trimmed before the lookup, so surrounding spaces in the typed name do
			// not matter.
			var account = Backend.Current.Accounts.GetAccountByLogin(userName);

			// An unknown login and a missing email address each get their own text; on success the
			// body is empty.
			if (account == null) {
				return Content(Pulse.Web.UI.Resources.Strings.ForgotPasswordDescription);
			}

			if (string.IsNullOrEmpty(account.EmailAddress)) {
				return Content(Pulse.Web.UI.Resources.Strings.NoEmailErrorDescription);
			}

			Backend.Current.Accounts.SendResetPasswordEmail(account);

			return Content("");
		}

		[ActionName("ResetPassword")]
		[AcceptVerbs("POST")]
		public ActionResult ResetPasswordPost() {
			var ticket = Request["Ticket"];

			// The ticket is turned into a token using the current settings, which gives both the
			// expiry and the user name the new password applies to.
			var token = PasswordResetToken.CreateFromTicket(ticket, Backend.Current.Settings.GetSettings());

			if (token.Expired) {
				return Content(@"<span class='error' style='display: block'>" + Pulse.Web.UI.Resources.Strings.PasswordLinkExpired + @"</span>");
			}

			var password = Request["txtPassword"];

			if (password != null)
				password = password.Trim();

			// The minimum of six characters counts the trimmed password, and the same 6 is
			// formatted into the message.
			if (password.Length < 6) {
				return Content(@"<span class='error' style='display: block'>" + string.Format(Pulse.Web.UI.Resources.Strings.PasswordMustBeXCharacters, 6) + @"</span>");
			}

			var confirm = Request["txtPasswordConfirm"];

			if (confirm != null)
				confirm = confirm.Trim();

			// Both entries are trimmed before comparing, so they may differ only in outer spaces.
			if (confirm != password) {
				return Content(@"<span class='error' style='display: block'>" + Pulse.Web.UI.Resources.Strings.PasswordNotMatch + @"</span>");
			}

			// First locate the account
			var account = Backend.Current.Accounts.GetAccountByLogin(token.UserName);

			// The password is stored against the user name carried by the token, not a name from
			// the form.
			Backend.Current.Accounts.UpdateInternalLogin(token.UserName, password);
			return Content("");

		}

		public ActionResult ShowLoginNoAccess() {
			ViewData["loginError"] = Pulse.Web.UI.Resources.Strings.LoginNoAccessDescription;
			// Login() renders the view and still honours an AccessToken parameter, so this sets
			// the error first and reuses it.
			return Login();
		}

		//
		// Login

		[AcceptVerbs("GET")]
		public ActionResult Authorize() {

			// Both branches validate the request first; without a result parameter the consent
			// page is shown with the client's name.
			var request = AuthorizationRequest.CreateFrom(Request.Url);

			if (Request["result"] == null) {
				var authorize = new OAuthHandler();
				authorize.ValidateAuthorization(request);

				// Find the app the user
				var client = Backend.Current.Access.GetClient(request.client_id);

				ViewData["AppName"] = client.Name;

				return View("Authorize");
			}
			else {
				var authorize = new OAuthHandler();
				authorize.ValidateAuthorization(request);

				// Only the exact value "allow" grants; any other result denies with
				// unauthorized_client.
				if (Request["result"] == "allow") {
					authorize.GrantAccessToken(request, (UserAccount)PulseContext.Current.SecurityContext.Account);
				}
				else {
					authorize.DenyAccessToken(request, new AccessTokenErrorResponse { error = "unauthorized_client" });
				}

				return Content("");

			}

		}

		public ActionResult Login() {

			ViewData["bodyClass"] = "login";
			ViewData["OAuth"] = false;

			// Special remote access login
			if (Request["AccessToken"] != null) {
				// The AccessToken is an encrypted forms ticket whose Name must parse as an account
				// Guid; an expired ticket yields no account and leads to E500.
				var ticket = FormsAuthentication.Decrypt(Request["AccessToken"]);

				var account = ticket.Expired ? null : Backend.Current.Accounts.GetAccount(Guid.Parse(ticket.Name), null);

				if (account != null) {
					FormsAuthentication.SetAuthCookie(account.Id.ToString(), false);
					// ReturnUrl is followed only when Url.IsLocalUrl accepts it; otherwise the
					// user lands on the site root.
					return Redirect(Url.IsLocalUrl(Request["ReturnUrl"]) ? Request["ReturnUrl"] : "~/");
				}

				return Redirect("~/E/E500");

			}

			return View("Login");
		}

		public ActionResult OAuthLogin() {
			var handler = new OAuthHandler();

			var request = AuthorizationRequest.CreateFrom(Request.Url);

			handler.ValidateAuthorization(request);

			// A signed-in user is granted at once when access was granted earlier, otherwise sent
			// to Authorize with the same query; anonymous users fall through to the OAuth login
			// view.
			if (!PulseContext.Current.SecurityContext.IsAnonymous) {
				if (handler.IsAccessGranted(request))
					handler.GrantAccessToken(request, (UserAccount)PulseContext.Current.SecurityContext.Account);
				else
					Response.Redirect("~/Authorize" + Request.Url.Query);

			}

			ViewData["OAuth"] = true;
			ViewData["bodyClass"] = "login oauth";

			return View("Login");
		}

		public ActionResult Impersonate(Guid accountId) {
			// Must be an administrator to perform this operation
			if (PulseContext.Current.SecurityContext.IsAdministrator)
				FormsAuthentication.SetAuthCookie(accountId.ToString(), false);

			return Redirect("~/streams/my"); 
		}

		public ActionResult LogOut() {
			FormsAuthentication.SignOut();
			return Redirect("~/Login");
		}

		//
		// Embed

		public ActionResult Embed(string pathInfo) {
			// "navbar" is matched case-insensitively and gets its own view instead of a framed
			// page.
			if (string.Compare(pathInfo, "navbar", true) == 0)
				return View("EmbedNavBar");

			// If we have a path, it has to run in 'embedded mode'
			var url = pathInfo + Request.Url.Query;

			// Request.Url.Query is empty or starts with "?", so "streams/my" with "?x=1" becomes
			// "streams/my?x=1&mode=embed" and with no query "streams/my?mode=embed";
			// Ajax.RedirectTop and Ajax.RedirectResult look for this mode value.
			if (url.IndexOf("?") != -1)
				url += "&mode=embed";
			else
				url += "?mode=embed";

			ViewData["Url"] = url;

			return View("Embed");
		}

		public ActionResult EmbedLogin() {
			return View("EmbedLogin");
		}

		//
		// Windows Integrated Login

		public ActionResult Register() {

			if (Request["code"] == null) {
				return Redirect("~/E/E404");
			}

			return RegisterWithCode(Request["code"]);
		}

		/// <summary>
		/// ViewData is set before the checks so FederatedLoginReturn can add its own entries and
		/// then call this; checks run in order: unknown code gives E404, disabled account
		/// NoAccount, invite not pending the site root.
		/// </summary>
		public ActionResult RegisterWithCode(string code) {
			ViewData["bodyClass"] = "login";
			ViewData["registrationCode"] = code;

			var account = Backend.Current.Accounts.GetAccountByInviteCode(code);

			if (account == null) {
				return Redirect("~/E/E404");
			}

			if (account.Disabled) {
				return Redirect("~/E/NoAccount");
			}

			if (!Backend.Current.Accounts.IsInvitePending((UserAccount)account)) {
				return Redirect("~");
			}

			ViewData["Account"] = account;
			ViewData["CanViewPublicContent"] = Backend.Current.Accounts.CanViewPublicContent(account);

			return View("Register");
		}

		public ActionResult WinLogin() {
			var identity = HttpContext.User.Identity as System.Security.Principal.WindowsIdentity;

			if (identity != null && PulseConfiguration.Current.ConnectionString != null) {

				// The Windows account's security identifier string is the claim, searched across
				// all providers; only a configured connection string allows the lookup.
				var account = Backend.Current.Accounts.GetLinkedAccount("AccountProvider/Id", identity.User.ToString(), DatabaseConstants.AuthenticationProviders.Any);

				if (account != null) {
					// someone here?
					if (account.Disabled) {
						return Redirect("~/E/NoAccount");
					}
					FormsAuthentication.SetAuthCookie(account.Id.ToString(), false);

					// As with Login, returnUrl is honoured only when local.
					if (Url.IsLocalUrl(Request["returnUrl"])) {
						return Redirect(Request["returnUrl"]);
					}
					return Redirect("~/");
				}
				else
					return Redirect("~/E/E401");
			}

			return Redirect("~/E/E401");
		}

		public ActionResult FederatedRegister() {			
			var settings = Backend.Current.Settings.GetSettings();
			// SingleOrDefault yields null for no federated provider and throws when more than one
			// is configured.
			var authProvider = settings.AuthenticationProviders.OfType<FederatedAuthenticationProviderDescription>().SingleOrDefault();

			if (authProvider != null) {
				// The registration code travels in the passive operation context so
				// FederatedLoginReturn can send the user to RegisterWithCode afterwards.
				PulseFederation.RedirectToIdentityProvider(settings, authProvider, FederationPassiveOperationContext.GetRegisterOperationContext(Request["code"]));
				return new EmptyResult();
			}

			return new HttpUnauthorizedResult();
		}

		[AcceptVerbs("POST")]
		public ActionResult FederatedLogin() {

			var settings = Backend.Current.Settings.GetSettings();
			var authProvider = settings.AuthenticationProviders.OfType<FederatedAuthenticationProviderDescription>().SingleOrDefault();

			if (authProvider != null) {
				PulseFederation.RedirectToIdentityProvider(settings, authProvider, FederationPassiveOperationContext.Login);
				return new EmptyResult();
			}

			return new HttpUnauthorizedResult();
		}

		[AcceptVerbs("POST"), ValidateInput(false)]
		public ActionResult FederatedLoginReturn() {
			var settings = Backend.Current.Settings.GetSettings();
			var authProvider = settings.AuthenticationProviders.OfType<FederatedAuthenticationProviderDescription>().SingleOrDefault();

			if (authProvider != null) {

				// Records which provider was used in a cookie that expires at DateTime.MaxValue;
				// it is appended only once a matching claim is found.
				var loginCookie = new HttpCookie("loginType",authProvider.Id.ToString());
				loginCookie.Expires = System.DateTime.MaxValue;
								
				// A null sign-in result and every missing piece below fall through to E401.
				var signInResult = PulseFederation.SignIn(settings, authProvider, Request);
				if (signInResult != null) {

					if (signInResult.Principal.Identities.Count > 0) {

						var claimIdentity = signInResult.Principal.Identities[0];
						if (claimIdentity != null) {
							// Only the first identity is examined, and its claim type is matched
							// case-insensitively against the provider's configured claim.
							var nameIdClaim = claimIdentity.Claims.FirstOrDefault(x => string.Compare(x.ClaimType, authProvider.PulseAuthenticationClaim, StringComparison.InvariantCultureIgnoreCase) == 0);
                       
							if (nameIdClaim != null) {
								// If the context operation is not login, we need to redirect them to somewhere pretty
								if (signInResult.Context.Operation == FederationPassiveOperation.Register) {
									ViewData["fromFederatedLoginReturn"] = true;
									// For registration no auth cookie is issued; the claim value
									// is packed into an encrypted ticket with a zero timeout for
									// the register view.
									ViewData["authenticationToken"] = FormsAuthentication.Encrypt(new FormsAuthenticationTicket(nameIdClaim.Value, false, 0));
									ViewData["federatedAuthProviderId"] = authProvider.Id;
									return RegisterWithCode(signInResult.Context.RegistrationCode);
								}
							
								// Log them into our platform.
								var account = Backend.Current.Accounts.GetLinkedAccount("AccountProvider/Id", nameIdClaim.Value,
																						  authProvider.Id);

								// An enabled linked account is signed in and sent home; a disabled
								// or unlinked one gets the no-access login page.
								if (account != null) {
									// There is a linked account here

									if (account.Disabled) {
										Response.AppendCookie(loginCookie);
										return ShowLoginNoAccess();
									}
									else {
										Response.AppendCookie(loginCookie);
										FormsAuthentication.SetAuthCookie(account.Id.ToString(), false);
										return Redirect("~");
									}
								}
								Response.AppendCookie(loginCookie);
								return ShowLoginNoAccess();
							}
						}
					}
				}
			}

			return Redirect("~/E/E401");
		}

		public ActionResult FederationMetadata() {
			return Content(PulseFederation.FederationMetadata(), "text/xml");
		}

		[AcceptVerbs("POST")]
		public ActionResult LoginPost() {

			// Save awhile
			var loginCookie = new HttpCookie("loginType", Request["authentication-provider-id"]);
			loginCookie.Expires = System.DateTime.MaxValue;
			Response.AppendCookie(loginCookie);

			var userName = Request["txtUserName"];
			var password = Request["txtPassword"];

			if (userName != null)
				userName = userName.Trim();

			var authenticationProviderId = DatabaseConstants.AuthenticationProviders.Any;
			
			// Without a provider id every provider is tried; a given id must be a well-formed Guid
			// or the constructor throws.
			if (Request["authentication-provider-id"] != null)
				authenticationProviderId = new Guid(Request["authentication-provider-id"]);

			// Only direct providers validate here; the first validator that accepts ends the
			// request, and when none does the invalid-credentials message is returned.
			foreach (Pulse.AuthenticationProviderDescription authProvider in PulseConfiguration.Current.GetSettings().AuthenticationProviders) {
				if (authProvider.Id == authenticationProviderId || authenticationProviderId == DatabaseConstants.AuthenticationProviders.Any) {
					if (authProvider is DirectAuthenticationProviderDescription) {
						var validator = ((DirectAuthenticationProviderDescription)authProvider).CreateValidator(Backend.Current.Database) as IUserNamePasswordValidator;
						string claim;
						if (validator.IsValid(userName, password, out claim)) {
							// The lookup uses the posted provider id, which is Any when none was
							// sent, not the id of the provider that accepted.
							var account = Backend.Current.Accounts.GetLinkedAccount("AccountProvider/Id", claim, authenticationProviderId);
							if (account == null || account.Disabled) {
								// Not linked
								if (string.Compare(Request["oAuth"], "true", true) == 0) {
									var authorize = new OAuthHandler();
									authorize.DenyAccessToken(AuthorizationRequest.CreateFrom(Request.UrlReferrer), new AccessTokenErrorResponse { error = "unauthorized_client" });
									return Content("");
								}
								else
									return Content(@"<span class='error' style='display: block'>You have not been given access to Pulse</span>");
							}
							else
								if (!Backend.Current.Settings.GetSettings().EnableClientAccess && !Backend.Current.Accounts.CanViewPublicContent(account.Id)) {
									return Content(@"<span class='error' style='display: block'>You have not been given access to Pulse</span>");
							}
							else {
								if (Request["chkRememberMe"] == "on") {
									// Remember this users for a year
									var userId = account.Id;
									// 525600 minutes is 365 days; the cookie itself is given
									// DateTime.MaxValue as its expiry.
									FormsAuthenticationTicket authTicket = new FormsAuthenticationTicket(userId.ToString(), true, 525600);
									HttpCookie myFormsCookie = new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(authTicket));
									myFormsCookie.Expires = DateTime.MaxValue;
									Response.Cookies.Add(myFormsCookie);	
								}
								else
									FormsAuthentication.SetAuthCookie(account.Id.ToString(), false);

								if (string.Compare(Request["oAuth"], "true", true) == 0) {
									var authorize = new OAuthHandler();
									var request = AuthorizationRequest.CreateFrom(Request.UrlReferrer);

									// Mirrors OAuthLogin: grant when access was granted before,
									// otherwise send to Authorize with the referrer's query.
									if (authorize.IsAccessGranted(request))
										authorize.GrantAccessToken(request, (UserAccount)PulseContext.Current.SecurityContext.Account);
									else
										Response.Redirect("~/Authorize" + Request.UrlReferrer.Query);
								}
								
								return Content("");
							}
						}
					}
				}
			}

			// Invalid username/password
			return Content(@"<span class='error' style='display: block'>" + Pulse.Web.UI.Resources.Strings.InvalidUsernameOrPassword + @"</span>");
		}

		[AcceptVerbs("GET")]
		public ActionResult LoginLiveId() {

			// The wl_id cookie holds an encrypted forms ticket whose Name is the claim looked up
			// across all providers.
			if (Request.Cookies["wl_id"] == null)
				return Redirect("~/Login");
			var account = Backend.Current.Accounts.GetLinkedAccount("AccountProvider/Id", 
				FormsAuthentication.Decrypt(Request.Cookies["wl_id"].Value).Name, DatabaseConstants.AuthenticationProviders.Any);

			if (account != null) {
				// someone here?
				if (account.Disabled) {
					return Redirect("~/E/NoAccount");
				}
				FormsAuthentication.SetAuthCookie(account.Id.ToString(), false);
				return Redirect("~/");
			}
			else
				return Redirect("~/Login");
		}

		[AcceptVerbs("POST")]
		public ActionResult OpenIdLoginPost() {
			
			// First throws when no OpenId provider is configured; the redirector is given the
			// absolute path of OpenIdLoginReturn.
			var provider = PulseConfiguration.Current.GetSettings().AuthenticationProviders.OfType<OpenIdAuthenticationProviderDescription>().First();
			provider.GetRedirector().Redirect(System.Web.HttpContext.Current, System.Web.VirtualPathUtility.ToAbsolute("~/OpenIdLoginReturn"));

			return Redirect("~/");
		}

		[AcceptVerbs("GET")]
		public ActionResult OpenIdLoginReturn() {

			var provider = PulseConfiguration.Current.GetSettings().AuthenticationProviders.OfType<OpenIdAuthenticationProviderDescription>().First();
			UserInfo info;
			// A failed response sends the user home without a cookie; an unlinked or disabled
			// account goes to NoAccount.
			if (provider.GetRedirector().ProcessAuthenticationResponse(System.Web.HttpContext.Current, out info)) {
				// Find the account
				var account = Backend.Current.Accounts.GetLinkedAccount("AccountProvider/Id", info.Id,
					DatabaseConstants.AuthenticationProviders.Any);
				if (account == null || account.Disabled) {
					return Redirect("~/E/NoAccount");
				}

				FormsAuthentication.SetAuthCookie(account.Id.ToString(), false);
			}

			return Redirect("~/");
		}
	}
}
