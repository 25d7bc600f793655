/*
 * Loads site settings from named JSON values in the database. A missing database or a missing
 * setting gives an empty default object instead of null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// Reads the site settings, stored as JSON documents that keep their provider types.
    /// </summary>
    public class SettingsService
    {
        /// <summary>
        /// TypeNameHandling.Auto reads the $type names stored in the JSON, so properties declared
        /// as a base type come back as their concrete types.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
        private readonly Database database;

        public SettingsService(Database database)
        {
            this.database = database;
        }

        public Settings GetSettings()
        {
            return read<Settings>("Settings") ?? new Settings();
        }

        public IEnumerable<CdnConfig> GetCdnConfigs()
        {
            return read<List<CdnConfig>>("CdnConfigs") ?? new List<CdnConfig>();
        }

        /// <summary>
        /// A null database or a missing setting gives null, which the public getters replace with
        /// defaults.
        /// </summary>
        private T read<T>(string name) where T : class
        {
            var json = database == null ? null : database.GetSetting(name);
            return json == null ? null : JsonConvert.DeserializeObject<T>(json, jsonSettings);
        }
    }
}
