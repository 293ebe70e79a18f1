using System;
using System.Collections.Generic;
using System.Linq;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.Mappings;
using BelteTix.NIR.History.Migrations;
using FluentMigrator.Runner;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using Microsoft.Extensions.DependencyInjection;
using NHibernate;
using Npgsql;
using Xunit;

namespace BelteTix.NIR.Tests.Database
{
    /// <summary>
    /// PostgreSQL stands in for SQL Server: the project's migrations and maps run against the
    /// database named by NIR_TEST_DB, which test.sh starts and creates.
    /// </summary>
    public sealed class DatabaseFixture
    {
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("NIR_TEST_DB")
            ?? "Host=127.0.0.1;Port=5432;Database=nir_test;Username=nir_test;Password=nir_test";

        public ISessionFactory SessionFactory { get; }

        public DatabaseFixture()
        {
            Empty();
            Migrate(r => r.MigrateUp());

            var cfg = Fluently.Configure()
                .Database(PostgreSQLConfiguration.PostgreSQL82.ConnectionString(ConnectionString))
                // The maps of the Core assembly, as the App adds them (AddFromAssemblyOf<RunData>), but
                // from its public types only: Mono cannot load a compiler-made Core type that holds
                // a System.Deployment exception, which Mono's System.Deployment lacks.
                .Mappings(m => typeof(RunData).Assembly.GetExportedTypes().Where(t => t.Namespace == typeof(RunDataMap).Namespace).ToList().ForEach(t => m.FluentMappings.Add(t)))
                .BuildConfiguration();
            // FluentMigrator quotes names on PostgreSQL, which compares quoted names with case; SQL
            // Server compares them without, so each mapped name takes the spelling of the database's.
            var columns = Execute("select column_name from information_schema.columns where table_schema = 'public'");
            foreach (var pc in cfg.ClassMappings)
            {
                pc.Table.IsQuoted = true;
                foreach (var c in pc.Table.ColumnIterator) { c.Name = columns.Find(n => string.Equals(n, c.Name, StringComparison.OrdinalIgnoreCase)); c.IsQuoted = true; }
            }
            SessionFactory = cfg.BuildSessionFactory();
        }

        /// <summary>
        /// A session factory for a database that does not exist, as when the server is unavailable
        /// (built without reading the database's keywords, which would connect).
        /// </summary>
        public static ISessionFactory Unavailable() => Fluently.Configure()
            .Database(PostgreSQLConfiguration.PostgreSQL82.ConnectionString(new NpgsqlConnectionStringBuilder(ConnectionString) { Database = "nir_unavailable" }.ToString()))
            .ExposeConfiguration(c => c.SetProperty(NHibernate.Cfg.Environment.Hbm2ddlKeyWords, "none"))
            .BuildSessionFactory();

        /// <summary>
        /// Drops every table, rows and all: a rollback cannot, once a run holds no bin counts.
        /// </summary>
        public static void Empty() => Execute("DROP SCHEMA public CASCADE; CREATE SCHEMA public");

        public static void Migrate(Action<IMigrationRunner> run)
        {
            using (var provider = new ServiceCollection()
                .AddFluentMigratorCore()
                .ConfigureRunner(rb => rb.AddPostgres().WithGlobalConnectionString(ConnectionString)
                    .ScanIn(typeof(_20190626000000_HistoryTblAdded).Assembly).For.Migrations())
                .BuildServiceProvider(false))
            using (var scope = provider.CreateScope())
            {
                run(scope.ServiceProvider.GetRequiredService<IMigrationRunner>());
            }
            // SQL Server converts the version text that the App stores into this float column; PostgreSQL
            // takes text only into a text column.
            Execute("ALTER TABLE IF EXISTS \"Backups\" ALTER COLUMN \"ControllerVersion\" TYPE text");
        }

        /// <summary>Runs SQL on the test database and returns the first column of its rows.</summary>
        private static List<string> Execute(string sql)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    var rows = new List<string>();
                    while (reader.Read())
                        rows.Add(reader.GetString(0));
                    return rows;
                }
            }
        }
    }

    [CollectionDefinition(Name)]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
        public const string Name = "Database";
    }
}
