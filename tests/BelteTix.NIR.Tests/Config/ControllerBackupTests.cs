/*
 * Runs the backup flow one step at a time against a Device and the shared database. Controller
 * settings and products are saved to XML documents and stored in a ControllerBackupLog row. The
 * device is then replaced with a new one, both documents are restored from the stored row, and the
 * row is deleted. The settings step must come first, since SaveProducts is given the product count
 * it read. _device is not readonly because the first test replaces it, and Dispose releases
 * whichever device is current.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Controller.ContextTargets;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.ModuleConfig.Models;
using BelteTix.NIR.ModuleConfig.Persistence;
using BelteTix.NIR.Tests.Database;
using NirDevice;
using Xunit;

namespace BelteTix.NIR.Tests.Config
{
    /// <summary>
    /// The backup page's steps as it joins them (its view model holds a WPF Visibility and cannot
    /// load under Mono): controller settings and products saved to XML, kept in the Backups table,
    /// listed, restored to a fresh controller and deleted.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class ControllerBackupTests : IDisposable
    {
        private readonly DatabaseFixture _db;
        private readonly NirControllerContext _context = new NirControllerContext(new Connection("127.0.0.1", 2000));
        /// <summary>
        /// Progress sink passed to every save and restore step; nothing subscribes to it.
        /// </summary>
        private readonly Progress<double> _progress = new Progress<double>();
        private Device _device = new Device();

        public ControllerBackupTests(DatabaseFixture db)
        {
            _db = db;
            _device.Start();
        }

        public void Dispose() => _device.Dispose();

        [Fact]
        public async Task BackupIsSavedListedRestoredToAFreshControllerAndDeleted()
        {
            // Seeds distinct values in each area the backup covers (system variables, three label
            // sets, auto shifts and two products), so the restore can be checked field by field.
            _context.WriteSystemVariables(new SystemVariables { ControllerName = "Line 1", ProductCount = 2, LocationMax = 40 });
            _context.OptionalLabel1Settings = new OptionalLabelSettings { LabelTitle = "Grade" };
            _context.OptionalLabel2Settings = new OptionalLabelSettings { LabelTitle = "Crew", IsEnabled = true };
            var lots = new OptionalLabelSettings { LabelTitle = "Lot" };
            lots.Labels[29] = "Last";
            _context.OptionalLabel3Settings = lots;
            _context.WriteAutoShiftData(new AutoShiftData { Rotation1Shift2Day3Enabled = true, Rotation1Shift2Day3StartMinute = 15 });
            _context.UpdateProductAt(0, new ProductData { ProductLabel = "Oats" });
            var wheat = new ProductData { ProductLabel = "Wheat", HighSetpoint = 9.5 };
            wheat.SensorValues[9] = 1.234;
            _context.UpdateProductAt(1, wheat);

            var settings = new SaveControllerSettings(_context);
            await settings.SaveAsync(CancellationToken.None, _progress);
            var products = new SaveProducts(_context);
            // The product count comes from the settings just saved, not from the context.
            await products.SaveAsync(settings.SystemVariables.ProductCount, CancellationToken.None, _progress);
            // The version is formatted with the invariant culture, so the stored text does not
            // depend on the machine's locale.
            var log = new ControllerBackupLog
            {
                ControllerVersion = _context.Version.Version.ToString(CultureInfo.InvariantCulture),
                GeneralSettings = settings.XmlDataDocument,
                ProductSettings = products.XmlDataDocument,
                TimestampUtc = DateTime.UtcNow,
                Description = "before update",
            };
            // Committed in its own session and transaction, so the later lookup reads the row from
            // the database.
            using (var session = _db.SessionFactory.OpenSession())
            using (var transaction = session.BeginTransaction())
            {
                session.Save(log);
                transaction.Commit();
            }

            // A new Device replaces the seeded one, so anything read back afterwards has to come
            // from the restore.
            _device.Dispose();
            _device = new Device();
            _device.Start();
            using (var session = _db.SessionFactory.OpenSession())
            {
                // Picked by the saved Id, since the shared table may hold rows from other tests.
                var backup = session.QueryOver<ControllerBackupLog>().List().Select(x => new BackupLogModel(x)).Single(x => x.Log.Id == log.Id);
                // Settings are restored before products, the same order as the save.
                await new RestoreControllerSettings(backup.Log.GeneralSettings, _context).RestoreAsync(CancellationToken.None, _progress);
                await new RestoreProducts(backup.Log.ProductSettings, _context).RestoreAsync(CancellationToken.None, _progress);

                var systemVariables = _context.ReadSystemVariables();
                Assert.Equal(("Line 1", 2, 40), (systemVariables.ControllerName, (int)systemVariables.ProductCount, (int)systemVariables.LocationMax));
                Assert.Equal(new[] { "Grade", "Crew", "Lot" }, new[] { _context.OptionalLabel1Settings, _context.OptionalLabel2Settings, _context.OptionalLabel3Settings }.Select(x => x.LabelTitle));
                Assert.Equal((true, "Last"), (_context.OptionalLabel2Settings.IsEnabled, _context.OptionalLabel3Settings.Labels[29]));
                var shifts = _context.ReadAutoShiftData();
                Assert.Equal((true, 15), (shifts.Rotation1Shift2Day3Enabled, (int)shifts.Rotation1Shift2Day3StartMinute));
                var restored = _context.ReadProductAt(1);
                Assert.Equal(("Oats", "Wheat", 9.5, 1.234), (_context.ReadProductAt(0).ProductLabel, restored.ProductLabel, restored.HighSetpoint, restored.SensorValues[9]));

                using (var transaction = session.BeginTransaction())
                {
                    session.Delete(backup.Log);
                    transaction.Commit();
                }
                // Queried again in the same session after the commit, to confirm the row is gone.
                Assert.DoesNotContain(session.QueryOver<ControllerBackupLog>().List(), x => x.Id == log.Id);
            }
        }

        /// <summary>
        /// The page takes the product count from the settings step, so that step fails when the
        /// controller cannot be read.
        /// </summary>
        [Fact]
        public async Task SettingsSaveFailsWhenTheControllerCannotBeRead()
        {
            // With the device stopped, the settings step's read fails and is expected to surface
            // as InvalidOperationException.
            _device.Stop();
            await Assert.ThrowsAsync<InvalidOperationException>(() => new SaveControllerSettings(_context).SaveAsync(CancellationToken.None, _progress));
        }
    }
}
