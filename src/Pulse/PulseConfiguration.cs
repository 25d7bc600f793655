/*
 * Gives the site one place for its configuration: connection strings from the application config,
 * the assembly version, the provider description types found by reflection, and the database
 * settings fetched through the running Backend.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Pulse
{
    /// <summary>
    /// The site's configuration: connection strings from Web.config, the settings from the database.
    /// </summary>
    public class PulseConfiguration
    {
        private static readonly PulseConfiguration current = new PulseConfiguration();

        public static PulseConfiguration Current
        {
            get { return current; }
        }

        public static string Version
        {
            get { return typeof(PulseConfiguration).Assembly.GetName().Version.ToString(); }
        }

        public string ConnectionString
        {
            get { return getConnectionString("Pulse"); }
        }

        public string QueueConnectionString
        {
            get { return getConnectionString("Queue"); }
        }

        public IEnumerable<Type> RegisteredAuthenticationProviders
        {
            get { return registered(typeof(AuthenticationProviderDescription)); }
        }

        public IEnumerable<Type> RegisteredDomainSecurityProviders
        {
            get { return registered(typeof(DomainSecurityProviderDescription)); }
        }

        public Settings GetSettings()
        {
            // Works only after Backend.Start and before Stop, since Backend.Current is null
            // otherwise.
            return Pulse.Web.Backend.Current.Settings.GetSettings();
        }

        private static string getConnectionString(string name)
        {
            var setting = ConfigurationManager.ConnectionStrings[name];
            // A missing entry and a blank one both come back as null, which Backend.Start turns
            // into a backend with no database.
            return setting == null || string.IsNullOrWhiteSpace(setting.ConnectionString) ? null : setting.ConnectionString;
        }

        private static IEnumerable<Type> registered(Type baseType)
        {
            // The base type itself and abstract subclasses are left out, and only the base type's
            // own assembly is searched.
            return baseType.Assembly.GetTypes().Where(x => baseType.IsAssignableFrom(x) && x != baseType && !x.IsAbstract);
        }
    }
}
