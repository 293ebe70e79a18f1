/*
 * Exercises the application's alarm services and its settings page without a UI, using a Device
 * started in the constructor and disposed after each test, plus the shared database fixture. The
 * alarm test registers what the services need in a Unity container and installs the resolved
 * services as static instances. It then publishes AlarmEventDetected and polls the database until
 * the expected rows appear. The settings tests run AppSettingsViewModel's save command and check
 * that controllers built on an INirControllerContext follow the saved connection or demo flag.
 * xUnit builds a new instance of the class for each test, so each test gets its own Device and
 * EventAggregator.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.ContextTargets;
using BelteTix.NIR.Core.Entities;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.DemoController;
using BelteTix.NIR.ModuleAppSettings.Models;
using BelteTix.NIR.ModuleAppSettings.ViewModels;
using BelteTix.NIR.ModuleConfig.Controllers;
using BelteTix.NIR.ModuleHome.Controllers;
using BelteTix.NIR.Service;
using BelteTix.NIR.Tests.Database;
using NHibernate;
using NirDevice;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Unity;
using Xunit;

namespace BelteTix.NIR.Tests.App
{
    /// <summary>
    /// The App's own classes that run without WPF: the alarm services as App registers them, and
    /// the application settings page.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class AppTests : IDisposable
    {
        /// <summary>
        /// Collection fixture shared by every test in DatabaseCollection, so rows from other tests
        /// can be present; the alarm test clears its table before counting.
        /// </summary>
        private readonly DatabaseFixture _db;
        /// <summary>
        /// Started in the constructor and disposed in Dispose, so each test begins with a running
        /// device.
        /// </summary>
        private readonly Device _device = new Device();
        /// <summary>
        /// The page, the controllers and the alarm services all receive this one instance, and the
        /// settings tests rely on that for a save to reach the controllers.
        /// </summary>
        private readonly EventAggregator _events = new EventAggregator();

        public AppTests(DatabaseFixture db)
        {
            _db = db;
            _device.Start();
        }

        public void Dispose() => _device.Dispose();

        /// <summary>
        /// Records where the settings page moved the connection.
        /// </summary>
        private class Context : NirControllerContext
        {
            /// <summary>
            /// Starts on a different host from the one the test saves, so a move made by the page
            /// shows up in HostName.
            /// </summary>
            public Context() : base(new Connection("localhost", 2000)) { }

            public string HostName { get; private set; }

            /// <summary>
            /// Records the host and then delegates, keeping the base behaviour; the test reads
            /// HostName to see what the page passed.
            /// </summary>
            public override void UpdateConnection(string hostName, int tcpipTimeout)
            {
                HostName = hostName;
                base.UpdateConnection(hostName, tcpipTimeout);
            }
        }

        [Fact]
        public void DetectedAlarmsAreStoredOnceFromTheActiveController()
        {
            // Empties the alarm table first, because the database is shared and WaitForAlarms
            // counts every row.
            using (var session = _db.SessionFactory.OpenSession())
                session.CreateQuery("delete from AlarmEventEntity").ExecuteUpdate();
            // Two alarm records: device 3 lamp failure, active, 2026-12-14 10:30:00; device 5 brownout.
            _device.Preset("4F 3=03 14 1A 0C 0E 0A 1E 00 00 00 00 00 01 16=05 01 1A 0C 0E 0B 00 00");
            // A fresh container holding only what the two alarm services need; the context factory
            // builds a new context on each resolve.
            var container = new UnityContainer();
            container.RegisterInstance<IEventAggregator>(_events);
            container.RegisterFactory<ISessionFactory>(c => _db.SessionFactory);
            container.RegisterFactory<INirControllerContext>(c => new NirControllerContext(new Connection("127.0.0.1", 2000)));
            // Both services are installed before anything is published; the test relies on these
            // static instances to react to AlarmEventDetected.
            AlarmEventControllerService.SetAlarmServiceInstance(container.Resolve<AlarmEventControllerService>());
            AlarmEventRepositoryService.SetAlarmServiceInstance(container.Resolve<AlarmEventRepositoryService>());

            // The rows are polled for rather than read once, because the test allows storing to
            // finish after Publish returns.
            _events.GetEvent<AlarmEventDetected>().Publish();
            var stored = WaitForAlarms(2);
            var lamp = stored.Single(a => a.DeviceId == 3);
            Assert.Equal((AlarmCategory.Lamp, AlarmLevel.Error, "LampFailure", true), (lamp.AlarmCategory, lamp.AlarmLevel, lamp.AlarmMessage, lamp.IsActive));
            // The device's record is in local time and the entity is expected to hold it converted
            // to UTC.
            Assert.Equal(new DateTime(2026, 12, 14, 10, 30, 0).ToUniversalTime(), lamp.TimestampUtc);
            var brownout = stored.Single(a => a.DeviceId == 5);
            Assert.Equal((AlarmCategory.Power, AlarmLevel.Warning, false), (brownout.AlarmCategory, brownout.AlarmLevel, brownout.IsActive));

            // A newer alarm joins the list; the two already stored are not stored again.
            _device.Preset("4F 29=07 07 1A 0C 0E 0C 00 00");
            // Second detection after a newer record is preset.
            _events.GetEvent<AlarmEventDetected>().Publish();
            stored = WaitForAlarms(3);
            // WaitForAlarms returns as soon as at least three rows exist, so this exact count is
            // what rules out a second copy of the first two alarms.
            Assert.Equal(3, stored.Length);
            Assert.Equal(AlarmCategory.Motor, stored.Single(a => a.DeviceId == 7).AlarmCategory);
        }

        /// <summary>
        /// Reads all alarm rows every 50 ms until there are at least count of them or more than
        /// five seconds have passed, then returns the last read. A timeout therefore returns too
        /// few rows and fails the caller's assertions instead of throwing. Example: for count 2
        /// with one row stored, it keeps looping until the second row lands or the five seconds run
        /// out.
        /// </summary>
        private AlarmEventEntity[] WaitForAlarms(int count)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // Each pass opens its own session and disposes it before sleeping, so no session
                // stays open across the wait.
                using (var session = _db.SessionFactory.OpenSession())
                {
                    var alarms = session.QueryOver<AlarmEventEntity>().List().ToArray();
                    // The time check follows the query, so even a timed-out call returns the
                    // newest rows.
                    if (alarms.Length >= count || watch.ElapsedMilliseconds > 5000)
                        return alarms;
                }
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void SavedSettingsMoveTheRabbitControllersToTheNewConnection()
        {
            var context = new Context();
            var controller = new HomeRabbitController(context, _events);
            // The page starts on the context's own host, so the changed host is what the save has
            // to carry over; both page constructions pass null as the third argument.
            var page = new AppSettingsViewModel(new NetworkConnectionModel { HostName = "localhost", TcpipTimeout = 2000 }, _events, null);

            page.Connection.HostName = "127.0.0.1";
            page.DbConnectionString = "Server=127.0.0.1;Database=nir";
            // One save is expected both to move the connection and to store the database
            // connection string.
            page.SaveCmd.Execute();

            Assert.Equal("127.0.0.1", context.HostName);
            // The controller still reads the device's version after the move, so it works over the
            // updated connection.
            Assert.Equal(1.49, controller.Version.Version);
            // A new page built from an empty model reads back the saved string, so the value
            // outlives the page that saved it.
            Assert.Equal("Server=127.0.0.1;Database=nir", new AppSettingsViewModel(new NetworkConnectionModel(), _events, null).DbConnectionString);
        }

        [Fact]
        public void DemoModeSavedOnTheSettingsPageReachesTheSharedConfigController()
        {
            // The App's controller factory reads the saved demo flag on each resolve.
            var settings = typeof(AppSettingsViewModel).Assembly.GetType("BelteTix.NIR.Properties.Settings").GetProperty("Default").GetValue(null);
            // The flag is read by reflection inside the factory, so each resolve builds the
            // context that matches the current saved value.
            var demoMode = settings.GetType().GetProperty("IsDemoMode");
            var container = new UnityContainerExtension();
            // Set before anything is resolved, so code that looks up the container through
            // ContainerLocator sees these registrations.
            ContainerLocator.SetContainerExtension(() => container);
            container.RegisterInstance<IEventAggregator>(_events);
            // Demo mode builds a demo context over a new random temp path; otherwise a real
            // context on the device's port.
            container.GetContainer().RegisterFactory<INirControllerContext>(c => (bool)demoMode.GetValue(settings)
                ? new NirDemoContext(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())) : (INirControllerContext)new NirControllerContext(new Connection("127.0.0.1", 2000)));
            // A singleton, so the page's save has to change the context of this one shared
            // controller rather than produce a new one.
            container.RegisterSingleton(typeof(ConfigRabbitController), typeof(ConfigRabbitController));
            var config = container.Resolve<ConfigRabbitController>();
            var page = new AppSettingsViewModel(new NetworkConnectionModel { HostName = "127.0.0.1", TcpipTimeout = 2000 }, _events, null);

            page.SaveCmd.Execute();
            // Demo off: the version comes from the device.
            Assert.Equal(1.49, config.Version.Version);
            page.Connection.IsDemoMode = true;
            page.SaveCmd.Execute();
            // Demo on: the same controller object now reports version 0, so the save switched it
            // to a demo context.
            Assert.Equal(0, config.Version.Version);
            // Turns the flag off and saves again, because it lives in shared application settings
            // and would otherwise carry into later tests.
            page.Connection.IsDemoMode = false;
            page.SaveCmd.Execute();
        }
    }
}
