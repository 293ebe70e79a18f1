/*
 * Backs the system setup page for a controller: while active, it holds the controller's system
 * variables, clock and three optional label settings, and lets the user edit them and write them
 * back. Activation reads everything through ConfigRabbitController, copies the location limits and
 * the scan frame flag into their bindable properties, and starts a one-second timer that advances
 * the shown clock locally. AreTheSame compares the edited objects with the controller's Orig
 * copies to tell whether anything changed. WriteControllerData sends the edits, writing the clock
 * only after it was matched to the PC. Read and write failures of three exception types are logged
 * and published as ExceptionRaisedEvent.
 */
using System;
using System.Timers;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core;
using BelteTix.NIR.Core.Helpers;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleConfig.Controllers;
using BelteTix.NIR.ModuleConfig.Localization;
using BelteTix.WpfUserControls.Helpers;
using KellermanSoftware.CompareNetObjects;
using MahApps.Metro.Controls.Dialogs;
using MvvmValidation;
using NLog;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class SystemSetupViewModel : ConfigControllerViewModelBase, Prism.IActiveAware, IRegionMemberLifetime
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly IEventAggregator _eventAggregator;
        private readonly ConfigRabbitController _rabbitController;
        /// <summary>
        /// Fires every second and keeps firing. Its Elapsed handler is attached and the timer
        /// enabled in the IsActive setter, and the timer is disposed when the view model is
        /// deactivated.
        /// </summary>
        private readonly Timer _clockTimer = new Timer(1000) { AutoReset = true };
        /// <summary>
        /// Taken by the tick, which runs on a pool thread, and by the match-clock command, so a
        /// tick cannot write back the time it read before the clock was matched.
        /// </summary>
        private readonly object _clockLock = new object();
        /// <summary>
        /// Set by the match-clock command. While it is set, AreTheSame reports a change and
        /// WriteControllerData writes the clock, clearing the flag only after that write returns.
        /// </summary>
        private bool _isSetTime;
        private DateTime? _controllerDateTime;
        private OptionalLabelSettings _optionalLabelSettings1;
        private OptionalLabelSettings _optionalLabelSettings2;
        private OptionalLabelSettings _optionalLabelSettings3;
        /// <summary>
        /// Starts as an empty instance so the LocationMin and LocationMax getters, which read
        /// through it, have an object before the first controller read.
        /// </summary>
        private SystemVariables _systemVariables = new SystemVariables();

        public SystemSetupViewModel(ConfigRabbitController rabbitController, IEventAggregator eventAggregator, IDialogCoordinator dialogCoordinator) : base(dialogCoordinator)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _rabbitController = rabbitController ?? throw new ArgumentNullException(nameof(rabbitController));

            MatchClockToPcCommand = new DelegateCommand(() =>
            {
                // Only the clock assignment is under the lock. The flag set on the next line is
                // never touched by the tick.
                lock (_clockLock) ControllerDateTime = DateTime.Now;
                _isSetTime = true;
            });

            ButtonState = ButtonHelper.SaveButtonState.Disabled;

            ConfigureValidationRules();
        }

        /// <summary>
        /// The command to match the 'controller clock' to a PC's clock.
        /// </summary>
        public DelegateCommand MatchClockToPcCommand { get; private set; }

        /// <summary>
        /// The 'Optional Label Settings 1' data read from the controller.
        /// </summary>
        public OptionalLabelSettings OptionalLabelSettings1
        {
            get => _optionalLabelSettings1;
            set => SetProperty(ref _optionalLabelSettings1, value);
        }

        /// <summary>
        /// The 'Optional Label Settings 2' data read from the controller.
        /// </summary>
        public OptionalLabelSettings OptionalLabelSettings2
        {
            get => _optionalLabelSettings2;
            set => SetProperty(ref _optionalLabelSettings2, value);
        }

        /// <summary>
        /// The 'Optional Label Settings 3' data read from the controller.
        /// </summary>
        public OptionalLabelSettings OptionalLabelSettings3
        {
            get => _optionalLabelSettings3;
            set => SetProperty(ref _optionalLabelSettings3, value);
        }

        /// <summary>
        /// The 'System Variables' data read from the controller.
        /// </summary>
        public SystemVariables SystemVariables
        {
            get => _systemVariables;
            set => SetProperty(ref _systemVariables, value);
        }

        /// <summary>
        /// Gets or sets the controller's <see cref="DateTime"/> value.
        /// </summary>
        public DateTime? ControllerDateTime
        {
            get => _controllerDateTime;
            set => SetProperty(ref _controllerDateTime, value);
        }

        #region -- LocationMin, LocationMax, IsScanFrameMode --

        private short _locationMin;
        private short _locationMax;
        private bool _isScanFrameMode;

        /// <summary>
        /// Gets or sets the min. location minimum value for the (Center Wall detection).
        /// </summary>
        public short LocationMin
        {
            get => SystemVariables.LocationMin;
            set
            {
                // The getter reads SystemVariables, while SetProperty compares against the
                // _locationMin field. The callback copies the new value into SystemVariables so
                // that AreTheSame and WriteControllerData see it. Validating LocationMin also runs
                // the shared Min/Max rule.
                SetProperty(ref _locationMin, value, () => SystemVariables.LocationMin = value);
                Validator.Validate(nameof(LocationMin));
            }
        }

        /// <summary>
        /// Gets or sets the min. location maximum value for the (Center Wall detection).
        /// </summary>
        public short LocationMax
        {
            get => SystemVariables.LocationMax;
            set
            {
                // Same pattern as LocationMin, with _locationMax as the field SetProperty compares
                // against.
                SetProperty(ref _locationMax, value, () => SystemVariables.LocationMax = value);
                Validator.Validate(nameof(LocationMax));
            }
        }

        /// <summary>
        /// Gets or sets whether the controller is doing scan frame analysis.
        /// </summary>
        public bool IsScanFrameMode
        {
            get => _isScanFrameMode;
            set
            {
                // Unlike the two location properties, the getter returns the backing field, so the
                // shown value comes from this field rather than from SystemVariables.
                SetProperty(ref _isScanFrameMode, value, () => SystemVariables.IsScanFrameMode = value);
                // re-validate to check the Min/Max relationship
                Validator.Validate(nameof(LocationMax));
            }
        }

        #endregion

        public event EventHandler IsActiveChanged;
        private bool _isActive;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                // Prism sets this as the region activates or deactivates the view. The event is
                // raised on every set, even when the value has not changed.
                _isActive = value;

                IsActiveChanged?.Invoke(this, EventArgs.Empty);

                if (IsActive)
                {
                    ReadControllerData();

                    // ReadControllerData replaces SystemVariables wholesale, so the backing fields
                    // that SetProperty compares against may still hold earlier values. Assigning
                    // through the setters brings them in step, and each assignment also re-runs
                    // validation.
                    LocationMax = SystemVariables.LocationMax;
                    LocationMin = SystemVariables.LocationMin;
                    IsScanFrameMode = SystemVariables.IsScanFrameMode;

                    // Advances the shown clock by one second from its last value instead of
                    // re-reading the controller. A null clock becomes DateTime.MinValue plus one
                    // second.
                    _clockTimer.Elapsed += (sender, args) => { lock (_clockLock) ControllerDateTime = ControllerDateTime.GetValueOrDefault().AddSeconds(1); };
                    _clockTimer.Enabled = true;
                }
                else
                {
                    _clockTimer.Dispose();
                }
            }
        }

        /// <summary>
        /// False tells Prism to remove this view from its region once the view is deactivated.
        /// </summary>
        public bool KeepAlive => false;

        protected override bool AreTheSame()
        {
            // A matched clock counts as a change even when every settings object compares equal.
            if (_isSetTime)
            {
                return false;
            }

            // MaxDifferences = 1 stops each comparison at the first difference, which is all a
            // yes/no answer needs. For example, if only LocationMin was edited, the first
            // comparison fails and the label settings are never compared.
            var compareLogic = new CompareLogic(new ComparisonConfig { MaxDifferences = 1 });

            // Compares the field, which receives edits made through the location and scan frame
            // setters, against the controller's SystemVariablesOrig.
            if (!compareLogic.Compare(_rabbitController.SystemVariablesOrig, _systemVariables).AreEqual)
            {
                return false;
            }

            if (!compareLogic.Compare(_rabbitController.LabelSettings1Orig, OptionalLabelSettings1).AreEqual)
            {
                return false;
            }

            if (!compareLogic.Compare(_rabbitController.LabelSettings2Orig, OptionalLabelSettings2).AreEqual)
            {
                return false;
            }

            if (!compareLogic.Compare(_rabbitController.LabelSettings3Orig, OptionalLabelSettings3).AreEqual)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// System variables and the clock are read from the controller, while the label settings
        /// are taken from ConfigRabbitController properties. If one of the three caught exception
        /// types is thrown, later assignments are skipped and earlier ones stay. The error is
        /// logged and published rather than rethrown, and any other exception type propagates to
        /// the caller.
        /// </summary>
        private void ReadControllerData()
        {
            try
            {
                SystemVariables = _rabbitController.ReadControllerSysVar();
                ControllerDateTime = _rabbitController.ReadControllerClock();
                OptionalLabelSettings1 = _rabbitController.LabelSettings1;
                OptionalLabelSettings2 = _rabbitController.LabelSettings2;
                OptionalLabelSettings3 = _rabbitController.LabelSettings3;
            }
            catch (NotSupportedException e)
            {
                Log.Error(e, "Exception occured reading 'system variables' data.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }
            catch (ControllerException e)
            {
                Log.Error(e, "Exception occured reading 'system variables' data.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }
            catch (ProviderException e)
            {
                Log.Error(e, "Exception occured reading 'system variables' data.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        protected override void WriteControllerData()
        {
            try
            {
                // System variables are written first, then the labels. A failure part-way leaves
                // the earlier writes in place.
                _rabbitController.WriteControllerSysVar(_systemVariables);

                _rabbitController.LabelSettings1 = OptionalLabelSettings1;
                _rabbitController.LabelSettings2 = OptionalLabelSettings2;
                _rabbitController.LabelSettings3 = OptionalLabelSettings3;

                // Because _isSetTime is cleared only after WriteControllerClock returns, a failed
                // clock write leaves it set, and AreTheSame keeps reporting a change.
                if (_isSetTime)
                {
                    _rabbitController.WriteControllerClock(ControllerDateTime.GetValueOrDefault());
                    _isSetTime = false;
                }
            }
            catch (NotSupportedException e)
            {
                Log.Error(e, "Exception occured writing 'system variables' data.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }
            catch (ControllerException e)
            {
                Log.Error(e, "Exception occured writing 'system variables' data.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }
            catch (ProviderException e)
            {
                Log.Error(e, "Exception occured writing 'system variables' data.");
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(e));
            }
        }

        #region -- Field Validation --

        private void ConfigureValidationRules()
        {
            // set up the rule for LocationMin vs. LocationMax

            // Min. Location Maximum value must be greater than the Min. Location Minimum value
            Validator.AddRule(nameof(LocationMax), nameof(LocationMin),
                () => RuleResult.Assert(!IsScanFrameMode || LocationMax > LocationMin, Messages.StrMaxGreaterThanMin));
        }

        #endregion
    }
}
