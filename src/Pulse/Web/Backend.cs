/*
 * Builds each service of the site over one shared Database and keeps the result in a static field:
 * Start creates it from the configured connection string and Stop clears it, so Backend.Current is
 * null before Start and after Stop.
 */
using Pulse.Backend;
using Pulse.Data;

namespace Pulse.Web
{
    /// <summary>
    /// The services of the site, over the database that Web.config names.
    /// </summary>
    public class Backend
    {
        private static Backend current;

        public Backend(Database database)
        {
            Database = database;
            Settings = new SettingsService(database);
            Accounts = new AccountService(database);
            Feeds = new FeedService(database);
            // The activity service gets the database only through its cache.
            Activities = new ActivityService { Cache = new ActivityCache(database) };
            Access = new AccessService(database);
            // ReportService is built without the database.
            Reports = new ReportService();
            Notifications = new NotificationService(database);
            Files = new FileService(database);
            Logs = new LogService(database);
        }

        public static Backend Current
        {
            get { return current; }
        }

        public static void Start()
        {
            var connectionString = PulseConfiguration.Current.ConnectionString;
            // With no connection string the backend still starts, handing a null Database to the
            // services; AuthorizationModule checks for this before loading accounts.
            current = new Backend(connectionString == null ? null : new Database(connectionString));
        }

        public static void Stop()
        {
            current = null;
        }

        public AccountService Accounts { get; private set; }
        public FeedService Feeds { get; private set; }
        public ActivityService Activities { get; private set; }
        public SettingsService Settings { get; private set; }
        public AccessService Access { get; private set; }
        public ReportService Reports { get; private set; }
        public NotificationService Notifications { get; private set; }
        public FileService Files { get; private set; }
        public LogService Logs { get; private set; }
        public Database Database { get; private set; }
    }
}
