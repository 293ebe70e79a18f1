/*
 * Prism event whose payload wraps a single connection string. The constructor stores it as given,
 * including null.
 */
using Prism.Events;

namespace BelteTix.NIR.Core.PubSubEvents
{
    public class DatabaseConnectionChangedEvent : PubSubEvent<DatabaseConnectionChangedEvent.DbConnectionSettings>
    {
        public class DbConnectionSettings
        {
            public DbConnectionSettings(string connectionString)
            {
                ConnectionString = connectionString;
            }

            public string ConnectionString { get; set; }
        }
    }
}
