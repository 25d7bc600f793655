/*
 * Backs the settings administration pages, and most actions just collect values from
 * PulseConfiguration and Backend.Current into ViewData before rendering. Setup goes through
 * InitialConfig, which redirects to the Database, Queue or Authentication page until each piece of
 * configuration exists. Index, General and Queue send callers back to InitialConfig while no
 * database connection string is set. EmbedSecurity and Authentication use reflection over the
 * registered provider types to describe each type and its JsonProperty-marked properties for the
 * views. UserDataImport parses an uploaded CSV, imports the users and redirects to a success or
 * error page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Mvc;
using Nordetra.Data;
using Newtonsoft.Json;

namespace Pulse.Web.UI.Controllers
{
    /// <summary>
    /// Describes one registered authentication provider for the Authentication view. Required marks
    /// the built-in provider.
    /// </summary>
    public class AuthenticationProviderDescription
    {
        public string Name { get; set; }
        /// <summary>
        /// Holds the type's full name, then ", ", then the assembly's simple name, e.g.
        /// "Ns.Provider, Lib".
        /// </summary>
        public string Type { get; set; }
        public bool Required { get; set; }
    }

    /// <summary>
    /// Same shape as AuthenticationProviderDescription for domain security providers, without a
    /// Required flag.
    /// </summary>
    public class DomainSecurityProviderDescription
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// One configurable provider property as the settings views show it, filled from attributes on
    /// the provider type's property.
    /// </summary>
    public class PropertyDescription
    {
        /// <summary>
        /// Holds the JsonProperty name, which is null when the attribute sets no PropertyName.
        /// </summary>
        public string Name { get; set; }
        public string Description { get; set; }
        public Type Type { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// True only when the JsonProperty attribute's Required value is Required.Always.
        /// </summary>
        public bool Required { get; set; }
        /// <summary>
        /// Taken from PasswordPropertyText.Password; false when that attribute is absent.
        /// </summary>
        public bool Protected { get; set; }
    }

    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    public class SettingsController : Controller
    {
        /// <summary>
        /// Writes two constant flags into ViewData. Index, EmbedSecurity, Authentication and
        /// General call this before rendering.
        /// </summary>
        private void setBuildViewData()
        {
            ViewData["EnterpriseBuild"] = true;
            ViewData["CloudModeEnabled"] = false;
        }

        public ActionResult Index()
        {
            ViewData["Settings"] = Backend.Current.Settings.GetSettings();

            // With no database connection string the page is not rendered. InitialConfig then
            // chains to the Database setup page.
            if (PulseConfiguration.Current.ConnectionString == null)
                return Ajax.RedirectResult("~/Settings/InitialConfig");

            setBuildViewData();

            return View();
        }

        public ActionResult EmbedSecurity()
        {
            var types = new List<DomainSecurityProviderDescription>();
            var properties = new Dictionary<DomainSecurityProviderDescription, PropertyDescription[]>();

            // Each registered type produces one entry in types and one entry in properties, keyed
            // by the same description instance.
            foreach (var type in PulseConfiguration.Current.RegisteredDomainSecurityProviders)
            {
                // Name falls back to the type's full name when the type has no DisplayName
                // attribute.
                var description = new DomainSecurityProviderDescription
                {
                    Name = type.GetCustomAttributes(typeof(DisplayNameAttribute), false).Select(x => ((DisplayNameAttribute)x).DisplayName).FirstOrDefault()
                        ?? type.FullName,
                    Type = type.FullName + ", " + type.Assembly.GetName().Name
                };
                types.Add(description);

                // Only public properties carrying JsonPropertyAttribute are listed, and
                // DisplayName falls back to the property's own name. The description class does
                // not override equality, so dictionary lookups match by reference and the view
                // must use the instances from the types list.
                properties[description] = type.GetProperties()
                    .Where(x => x.GetCustomAttributes(typeof(JsonPropertyAttribute), true).Length > 0)
                    .Select(y => new PropertyDescription
                    {
                        Name = y.GetCustomAttributes(typeof(JsonPropertyAttribute), false).Select(z => ((JsonPropertyAttribute)z).PropertyName).FirstOrDefault(),
                        Description = y.GetCustomAttributes(typeof(DescriptionAttribute), false).Select(z => ((DescriptionAttribute)z).Description).FirstOrDefault(),
                        DisplayName = y.GetCustomAttributes(typeof(DisplayNameAttribute), false).Select(z => ((DisplayNameAttribute)z).DisplayName).FirstOrDefault() ?? y.Name,
                        Type = y.PropertyType,
                        Required = y.GetCustomAttributes(typeof(JsonPropertyAttribute), false).Select(z => ((JsonPropertyAttribute)z).Required).FirstOrDefault() == Required.Always,
                        Protected = y.GetCustomAttributes(typeof(PasswordPropertyTextAttribute), false).Select(z => ((PasswordPropertyTextAttribute)z).Password).FirstOrDefault()
                    })
                    .ToArray();
            }

            ViewData["Settings"] = Backend.Current.Settings.GetSettings();
            ViewData["DomainSecurityProviderTypes"] = types;
            ViewData["DomainSecurityProviderProperties"] = properties;

            setBuildViewData();

            return View("EmbedSecurity");
        }

        public ActionResult Authentication()
        {
            var types = new List<AuthenticationProviderDescription>();
            var properties = new Dictionary<AuthenticationProviderDescription, PropertyDescription[]>();

            // Uses the same reflection as EmbedSecurity, over the registered authentication
            // providers.
            foreach (var type in PulseConfiguration.Current.RegisteredAuthenticationProviders)
            {
                var description = new AuthenticationProviderDescription
                                      {
                                          Name =
                                              type.GetCustomAttributes
                                              (typeof(DisplayNameAttribute), false).Select(x => ((DisplayNameAttribute)x).DisplayName).FirstOrDefault()
                                              ?? type.FullName,
                                          Type = type.FullName + ", " + type.Assembly.GetName().Name,
                                          Required = type.Equals(typeof(BuiltinAuthenticationProviderDescription))
                                      };
                types.Add(description);

                // Follows the same property rules as EmbedSecurity: only JsonProperty-marked
                // properties, Required from Required.Always, and Protected from
                // PasswordPropertyText.
                properties[description] = type.GetProperties().Where
                    (x => x.GetCustomAttributes(typeof(JsonPropertyAttribute), true).Length > 0)
                    .Select(y => new PropertyDescription
                                   {
                                       Name =
                                           y.GetCustomAttributes(typeof(JsonPropertyAttribute), false).Select(
                                               z => ((JsonPropertyAttribute)z).PropertyName).FirstOrDefault(),
                                       Description =
                                           y.GetCustomAttributes(typeof(DescriptionAttribute), false)
                                           .Select(z => ((DescriptionAttribute)z).Description).FirstOrDefault(),
                                       DisplayName =
                                           y.GetCustomAttributes(typeof(DisplayNameAttribute), false).Select(
                                               z => ((DisplayNameAttribute)z).DisplayName).FirstOrDefault() ?? y.Name,
                                       Type = y.PropertyType,
                                       Required =
                                           y.GetCustomAttributes(typeof(JsonPropertyAttribute), false).Select(
                                               z => ((JsonPropertyAttribute)z).Required).FirstOrDefault() == Required.Always,
                                       Protected =
                                           y.GetCustomAttributes(typeof(PasswordPropertyTextAttribute), false).Select(z =>
                                                                                                                                      ((
                                                                                                                                       PasswordPropertyTextAttribute
                                                                                                                                       )z).Password)
                                           .FirstOrDefault()
                                   })
                    .ToArray();
            }

            ViewData["Settings"] = Backend.Current.Settings.GetSettings();
            ViewData["AuthenticationProviderTypes"] = types;
            ViewData["AuthenticationProviderProperties"] = properties;

            setBuildViewData();

            return View("Authentication");
        }

        public ActionResult UserDataImportSuccess()
        {
            return View("UserDataImportSuccess");
        }

        public ActionResult UserDataImportError()
        {
            return View("UserDataImportError");
        }

        [ValidateInput(false)]
        public ActionResult UserDataImport()
        {
            string message = null;

            // Only the first uploaded file is parsed. With no file, the generic message goes to
            // the error page.
            if (Request.Files.Count > 0)
            {
                try
                {
                    var userData = Pulse.Import.CsvData.ReadFrom(Request.Files[0].InputStream);

                    // The invite flag is true only when the checkbox posts "on". The txtMessage
                    // value is passed through unchanged.
                    Backend.Current.Accounts.ImportUsers(userData, Request["chkSendInvite"] == "on", Request["txtMessage"]);

                    return Ajax.RedirectResult("~/Settings/UserDataImportSuccess");
                }
                catch (InvalidOperationException e)
                {
                    message = e.Message;
                }
                catch (Pulse.Import.ImportException e)
                {
                    message = e.Message;
                }
                catch (Exception e)
                {
                    // Other exception types get a generic prefix. InvalidOperationException and
                    // ImportException messages are passed on as they are.
                    message = "There was a problem importing your users. " + e.Message;
                }
            }
            else
                message = "There was a problem importing your users.";

            // The message is URL-encoded into the "e" query value of the error page address.
            return Ajax.RedirectResult("~/Settings/UserDataImportError?e=" + HttpUtility.UrlEncode(
                    message));
        }

        /// <summary>
        /// Checks configuration in a fixed order: database connection, then queue connection, then
        /// authentication providers. The first missing piece redirects to its page with init=true.
        /// Once all exist, the caller lands on the settings root.
        /// </summary>
        public ActionResult InitialConfig()
        {
            if (PulseConfiguration.Current.ConnectionString == null)
                return Ajax.RedirectResult("~/Settings/Database?init=true");

            if (PulseConfiguration.Current.QueueConnectionString == null)
                return Ajax.RedirectResult("~/Settings/Queue?init=true");

            var s = Backend.Current.Settings.GetSettings();
            // ReSharper disable UnusedVariable
            var lm = new PulseLicenseManager(Backend.Current.Settings);
            // ReSharper restore UnusedVariable

            if (s.AuthenticationProviders == null)
                return Ajax.RedirectResult("~/Settings/Authentication?init=true");

            return Ajax.RedirectResult("~/Settings");
        }

        public ActionResult GroupAdministration()
        {
            // Reads the providers from PulseConfiguration settings, not from
            // Backend.Current.Settings as the other actions do.
            ViewData["AccountProviders"] = PulseConfiguration.Current.GetSettings().AuthenticationProviders;
            return View("GroupAdministration");
        }

        public ActionResult UserAdministration()
        {
            return View("UserAdministration");
        }

        public ActionResult Entity()
        {
            return View("Entity");
        }

        public ActionResult FileSource()
        {
            return View("FileSource");
        }

        public ActionResult Certificate()
        {
            var cert = Backend.Current.Accounts.GetRootCertificate();

            // The thumbprint is set as a hex string only when a root certificate exists. Otherwise
            // the key is absent and the view must handle that.
            if (cert != null)
                ViewData["X509CertificateThumbprint"] = cert.GetCertHashString();

            return View("Certificate");
        }

        public ActionResult SuggestedFeeds(string feedId)
        {
            // Only groups that can view public content are offered. The query is deferred and runs
            // when the view enumerates it.
            ViewData["Groups"] = (from m in Backend.Current.Accounts.ListGroups() where m.CanViewPublicContent select m);

            return View("SuggestedFeeds");
        }

        public ActionResult General()
        {
            if (PulseConfiguration.Current.ConnectionString == null)
                return Ajax.RedirectResult("~/Settings/InitialConfig");

            // View() takes the controller's ViewData, so the writes below and setBuildViewData
            // land in the dictionary this result renders.
            var view = View();
            // Gives the sync period in minutes, or 0 when account sync is disabled; a 90-minute
            // period gives 90.
            view.ViewData["AccountSyncPeriod"] = Backend.Current.Accounts.SyncEnabled ? Backend.Current.Accounts.SyncTaskPeriod.TotalMinutes : 0;
            view.ViewData["Settings"] = Backend.Current.Settings.GetSettings();

            setBuildViewData();

            return view;
        }

        public ActionResult Cdn()
        {
            var view = View();
            view.ViewData["Settings"] = Backend.Current.Settings.GetSettings();

            return view;
        }

        public ActionResult License()
        {
            // Always answers 404.
            throw new HttpException(404, "Resource Not Found");
        }

        public ActionResult ManualActivation()
        {
            throw new HttpException(404, "Resource Not Found");
        }

        public ActionResult Queue()
        {
            if (PulseConfiguration.Current.ConnectionString == null)
                return Ajax.RedirectResult("~/Settings/InitialConfig");

            // An existing queue connection string is parsed to prefill the host, user name and
            // password. Mirroring shows as true only for XHaPolicy.All. Without one, the local
            // host name and empty credentials are used.
            if (!string.IsNullOrWhiteSpace(PulseConfiguration.Current.QueueConnectionString))
            {
                var builder = new RabbitMQUrlBuilder(PulseConfiguration.Current.QueueConnectionString);
                ViewData["QueueServer"] = builder.Host;
                ViewData["QueuesMirrored"] = builder.XHaPolicy == XHaPolicy.All;
                ViewData["QueueUserName"] = builder.Username;
                ViewData["QueuePassword"] = builder.Password;
            }
            else
            {
                ViewData["QueueServer"] = Dns.GetHostName();
                ViewData["QueueUserName"] = "";
                ViewData["QueuePassword"] = "";
                ViewData["QueuesMirrored"] = false;
            }
            ViewData["AdminUserName"] = "Administrator";
            ViewData["AdminPassword"] = "";

            string domain;

            // AdminDomain is the machine's domain when Win32.TryGetDomain succeeds, and the
            // machine name otherwise.
            if (Win32.TryGetDomain(out domain))
                ViewData["AdminDomain"] = domain;
            else
                ViewData["AdminDomain"] = Environment.MachineName;

            return View();
        }

        public ActionResult Database(string returnUrl)
        {
            var view = View();
            view.ViewData.Add("returnUrl", returnUrl);

            var conn = PulseConfiguration.Current.ConnectionString;

            if (conn != null)
            {
                // New tells the view whether a connection string already exists. If parsing fails,
                // only the warning is traced, so the server and credential keys stay unset.
                ViewData["New"] = false;

                try
                {
                    var builder = new SqlConnectionStringBuilder(conn);

                    ViewData["ServerName"] = builder.DataSource;
                    ViewData["DatabaseName"] = builder.InitialCatalog;
                    // The value is "windows" when IntegratedSecurity is true and "sql" otherwise.
                    ViewData["AuthenticationType"] = builder.IntegratedSecurity ? "windows" : "sql";
                    ViewData["SqlUserName"] = builder.UserID;
                    ViewData["SqlPassword"] = builder.Password;

                    ViewData["AdminUserName"] = "Administrator";
                    ViewData["AdminPassword"] = "";
                }
                catch (Exception e)
                {
                    HttpContext.Trace.Warn("Unable to parse connection string: " + e);
                }
            }
            else
            {
                // Sets first-time defaults: the local host name, a database named "Pulse" and
                // Windows authentication.
                ViewData["New"] = true;
                ViewData["ServerName"] = Dns.GetHostName();
                ViewData["DatabaseName"] = "Pulse";
                ViewData["AdminUserName"] = "Administrator";
                ViewData["AuthenticationType"] = "windows";
            }

            string domain;

            if (Win32.TryGetDomain(out domain))
                ViewData["AdminDomain"] = domain;
            else
                ViewData["AdminDomain"] = Environment.MachineName;

            return view;
        }

        public ActionResult Log(int? page, string phrase, string type)
        {
            // Page length is fixed at 50. A null page is passed to FindLogEntries unchanged,
            // though the view is given 0 for it.
            var pageLength = 50;

            int? eventType = null;
            int temp;
            // The event type filter applies only when type parses as an integer: "3" gives 3,
            // while blank or "abc" gives no filter, shown to the view as 0.
            if (!string.IsNullOrWhiteSpace(type) && int.TryParse(type, out temp))
            {
                eventType = temp;
            }

            var logLines = Backend.Current.Logs.FindLogEntries(pageLength, page, phrase, eventType);
            ViewData["logLines"] = logLines;
            ViewData["logPage"] = page ?? 0;
            ViewData["logPageLength"] = pageLength;
            ViewData["phrase"] = phrase;
            ViewData["eventType"] = eventType ?? 0;

            return View();
        }
    }
}
