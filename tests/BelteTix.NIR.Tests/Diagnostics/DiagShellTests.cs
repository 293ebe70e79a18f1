/*
 * Checks the diagnostics menu and shell on regions set up the way the App sets them up. Navigating
 * to IOtest asks a stop-measurement question first and goes nowhere when the answer is negative,
 * while AppLogs opens without asking. The shell publishes the Diagnostics title once, deactivates
 * the main region's views when it becomes inactive, and disposes their view models when it is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleDiagnostics;
using BelteTix.NIR.ModuleDiagnostics.ViewModels;
using MahApps.Metro.Controls.Dialogs;
using Prism.Regions;
using Xunit;

namespace BelteTix.NIR.Tests.Diagnostics
{
    public class DiagShellTests
    {
        /// <summary>
        /// View model registered under both navigation names; it records whether Dispose was called
        /// on it.
        /// </summary>
        public class PageViewModel : IDisposable
        {
            public bool IsDisposed { get; private set; }

            public void Dispose() => IsDisposed = true;
        }

        [Fact]
        public void MenuAsksBeforeTheScreensThatStopMeasuringAndTheShellReleasesItsViews()
        {
            var ui = new DiagnosticsUi();
            var main = ui.AddRegion(new SingleActiveRegion(), DiagRegionNames.DiagMainRegion);
            ui.RegisterForNavigation<PageViewModel>("IOtest");
            ui.RegisterForNavigation<PageViewModel>("AppLogs");
            // The dialog answers Negative first, so the first IOtest navigation must be cancelled.
            var dialogs = new Dialogs { Answer = MessageDialogResult.Negative };
            var menu = new MenuDiagViewModel(ui.RegionManager, dialogs);
            var titles = new List<string>();
            ui.Events.GetEvent<NewModuleShownEvent>().Subscribe(titles.Add);
            var shell = new DiagShellViewModel(ui.Events, ui.RegionManager) { IsActive = true };

            menu.NavigateCommandMainRegion.Execute("IOtest");
            // After the negative answer, nothing has been added to the main region.
            Assert.Empty(main.Views);
            menu.NavigateCommandMainRegion.Execute("AppLogs");
            Assert.Single(main.ActiveViews);
            dialogs.Answer = MessageDialogResult.Affirmative;
            menu.NavigateCommandMainRegion.Execute("IOtest");

            // Both IOtest navigations asked the same question, while AppLogs asked none.
            Assert.Equal(new[] { "Stop online measurement", "Stop online measurement" }, dialogs.Titles);
            Assert.Equal(new[] { "Diagnostics" }, titles);
            var pages = main.Views.Select(v => (PageViewModel)((IView)v).DataContext).ToList();
            // Both views stay in the region after IOtest replaces AppLogs as the active one.
            Assert.Equal(2, pages.Count);
            // Making the shell inactive deactivates every view in the main region.
            shell.IsActive = false;
            Assert.Empty(main.ActiveViews);
            // Disposing the shell disposes the view model of every view it held.
            shell.Dispose();
            Assert.All(pages, page => Assert.True(page.IsDisposed));
        }
    }
}
