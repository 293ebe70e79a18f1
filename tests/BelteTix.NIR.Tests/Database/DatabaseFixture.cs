using System;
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
            // FluentMigrator quotes names on PostgreSQL, so the mapped names must be quoted too.
            foreach (var pc in cfg.ClassMappings) { pc.Table.IsQuoted = true; foreach (var c in pc.Table.ColumnIterator) c.IsQuoted = true; }
            SessionFactory = cfg.BuildSessionFactory();
        }

        /// <summary>
        /// Drops every table, rows and all: a rollback cannot, once a run holds no bin counts.
        /// </summary>
        public static void Empty()
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = new NpgsqlCommand("DROP SCHEMA public CASCADE; CREATE SCHEMA public", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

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
        }
    }

    [CollectionDefinition(Name)]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
        public const string Name = "Database";
    }
}
