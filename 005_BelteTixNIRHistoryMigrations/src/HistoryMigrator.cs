using FluentMigrator.Runner;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Reflection;
using NLog;
using System.Runtime.Serialization;

namespace BelteTix.NIR.History.Migrations
{
    /// <summary>
    /// Marked serializable, with the protected serialization constructor below, so the exception
    /// can cross serialization boundaries on .NET Framework.
    /// </summary>
    [Serializable]
    public class HistoryMigrationException : Exception
    {
        public HistoryMigrationException()
        {
        }

        public HistoryMigrationException(string message) : base(message)
        {
        }

        public HistoryMigrationException(string message, Exception inner) : base(message, inner)
        {
        }

        protected HistoryMigrationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Each public call builds its own service container from the given connection string, so no
    /// runner state is shared between calls.
    /// </summary>
    public static class HistoryMigrator
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Migrate to the latest version of database. 
        /// </summary>
        /// <param name="connectionString">Database connection string.</param>
        public static void MigrateToLatestVersion(string connectionString)
        {
            // Any failure is logged, then rethrown as HistoryMigrationException with the original
            // as inner exception, so callers only need to catch one type.
            try
            {
                // Create service provider, which creates the service 
                // container.
                var serviceProvider = CreateServices(connectionString);

                // Create scope, so we can use provider to resolve services 
                // and dispose them at the end.
                using (var scope = serviceProvider.CreateScope())
                {
                    // Put the database update into a scope to ensure
                    // that all resources will be disposed.
                    UpdateDatabase(scope.ServiceProvider);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception occured migrating to the latest version.");
                throw new HistoryMigrationException("Exception occured migrating to the latest version.", e);
            }
        }

        /// <summary>
        /// Migrate to a specific version. Lesser versions can be removed if they were added after the specified version. 
        /// </summary>
        /// <param name="connectionString">Database connection string.</param>
        /// <param name="version">Version to migrate to.</param>
        public static void MigrateToSpecificVersion(string connectionString, long version)
        {
            // This only rolls back. Applied migrations numbered above version have their Down run;
            // migrations not yet applied are never run Up.
            try
            {
                // Create service provider, which creates the service 
                // container.
                var serviceProvider = CreateServices(connectionString);

                // Create scope, so we can use provider to resolve services 
                // and dispose them at the end.
                using (var scope = serviceProvider.CreateScope())
                {
                    // Put the database update into a scope to ensure
                    // that all resources will be disposed.
                    DowngradeDatabase(scope.ServiceProvider, version);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception occured migrating to version {0}.", version);
                throw new HistoryMigrationException("Exception occured migrating to the version.", e);
            }
        }

        /// <summary>
        /// Determines if there are upgrades to run.
        /// </summary>
        /// <param name="connectionString">Database connection string</param>
        /// <returns>Returns true if migrations can be run.</returns>
        public static bool HasMigrationsToApply(string connectionString)
        {
            // True when any migration found in the scanned assembly is not yet recorded as applied
            // in the database.
            try
            {
                var serviceProvider = CreateServices(connectionString);

                using (var scope = serviceProvider.CreateScope())
                {
                    return scope.ServiceProvider.GetRequiredService<IMigrationRunner>().HasMigrationsToApplyUp();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception occurred checking for migrations.");
                throw new HistoryMigrationException("Exception occurred checking for migrations.", e);
            }
        }

        /// <summary>
        /// Configure the dependency injection services
        /// </summary>
        private static IServiceProvider CreateServices(string connectionString)
        {
            // Every Migration class in the assembly of the first migration is discovered, so new
            // migrations must live in that assembly. BuildServiceProvider(false) skips scope
            // validation.
            return new ServiceCollection()
                // Add common FluentMigrator services
                .AddFluentMigratorCore()
                .ConfigureRunner(rb => rb
                    // Add SQL Server support to FluentMigrator
                    .AddSqlServer2012()
                    // Set the connection string
                    .WithGlobalConnectionString(connectionString)
                    // Define the assembly containing the migrations
                    .ScanIn(typeof(_20190626000000_HistoryTblAdded).Assembly).For.Migrations())
                // Build the service provider
                .BuildServiceProvider(false);
        }

        /// <summary>
        /// Updates the database to the latest version.
        /// </summary>
        private static void UpdateDatabase(IServiceProvider serviceProvider)
        {
            // Instantiate the runner
            var runner = serviceProvider.GetRequiredService<IMigrationRunner>();

            // Execute the migrations
            runner.MigrateUp();
        }

        /// <summary>
        /// Rolls the database back to a specific, lower version. 
        /// </summary>
        private static void DowngradeDatabase(IServiceProvider serviceProvider, long version)
        {
            // Instantiate the runner
            var runner = serviceProvider.GetRequiredService<IMigrationRunner>();

            // Execute the migrations
            runner.RollbackToVersion(version);
        }
    }
}
