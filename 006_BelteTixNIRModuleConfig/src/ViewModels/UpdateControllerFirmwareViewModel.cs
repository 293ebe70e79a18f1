using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.PubSubEvents;
using BelteTix.NIR.ModuleConfig.Controllers;
using BelteTix.NIR.ModuleConfig.Localization;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    /// <summary>
    /// View model that shows the current firmware version and uploads a new firmware file in
    /// 512-byte packets.
    /// </summary>
    public class UpdateControllerFirmwareViewModel : BindableBase, IActiveAware
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly ConfigRabbitController _controller;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogCoordinator _dialogCoordinator;
        private string _currentVersion;
        private string _firmwareFilePath;

        public UpdateControllerFirmwareViewModel(ConfigRabbitController controller, IEventAggregator eventAggregator, IDialogCoordinator dialogCoordinator)
        {
            _controller = controller ?? throw new ArgumentNullException(nameof(controller));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _dialogCoordinator = dialogCoordinator ?? throw new ArgumentNullException(nameof(dialogCoordinator));

            // The command can execute only once a non-blank file path is set; the path setter
            // raises CanExecuteChanged.
            UpdateFirmwareCmd = new DelegateCommand(UpdateFirmwareAsync, CanUpdateFirmware);
        }

        /// <summary>
        /// Gets or sets the (delegate) command to update the controller's firmware.
        /// </summary>
        public DelegateCommand UpdateFirmwareCmd { get; set; }

        /// <summary>
        /// Gets or sets the controller's current firmware version.
        /// </summary>
        public string CurrentVersion
        {
            get => _currentVersion;
            set => SetProperty(ref _currentVersion, value);
        }

        /// <summary>
        /// Gets or sets the fully qualified name of the firmware file.
        /// </summary>
        public string FirmwareFilePath
        {
            get => _firmwareFilePath;
            set
            {
                SetProperty(ref _firmwareFilePath, value);
                UpdateFirmwareCmd.RaiseCanExecuteChanged();
            }
        }

        public event EventHandler IsActiveChanged;
        private bool _isActive;

        /// <summary>
        /// Gets or sets whether this <see cref="UpdateControllerFirmwareViewModel"/> is active.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;

                if (_isActive)
                {
                    InitializeViewModel();
                }
            }
        }

        /// <summary>
        /// Retrieve the firmware version and update the view model.
        /// </summary>
        private void InitializeViewModel()
        {
            var firmware = _controller.ReadControllerFirmwareVersion();
            // The minor version is padded to two digits, so version 3.5 shows as "v3.05".
            CurrentVersion = $"v{firmware.MajorVersion}.{firmware.MinorVersion:00}";
        }

        /// <summary>
        /// Determine whether the firmware can be upgraded
        /// </summary>
        /// <returns>True if the firmware can be updated, otherwise false</returns>
        private bool CanUpdateFirmware()
        {
            return !string.IsNullOrWhiteSpace(FirmwareFilePath);
        }

        /// <summary>
        /// Update the controller's firmware 
        /// </summary>
        private async void UpdateFirmwareAsync()
        {
            try
            {
                var dialogController = await _dialogCoordinator.ShowProgressAsync(this, Messages.UpdateFirmwareInProgressTitle, Messages.UpdateFirmwareEstCommMsg, true);
                await UpgradeControllerFirmwareTask(dialogController);
            }
            catch (Exception ex)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(ex));
            }
        }

        /// <summary>
        /// Generate a task to upgrade the firmware
        /// </summary>
        /// <param name="controller">A <see cref="ProgressDialogController"/> to enable interaction of the progress dialog</param>
        /// <returns>A task that updates the firmware</returns>
        private Task UpgradeControllerFirmwareTask(ProgressDialogController controller)
        {
            // Installing and reconnecting follow only a complete download, and each step checks
            // IsCanceled itself; the dialog always closes. A failed download shows no success
            // message, and its exception faults the returned task.
            var download = Task.Run(() =>
            {
                DownloadFirmwareExecution(FirmwareFilePath, controller);
            });
            return download
            .ContinueWith(t => LoadImage(controller), TaskContinuationOptions.OnlyOnRanToCompletion)
            .ContinueWith(t => EstablishComms(controller), TaskContinuationOptions.OnlyOnRanToCompletion)
            .ContinueWith(t => controller.CloseAsync())
            .ContinueWith(t => UpgradeCompleteMsg(controller.IsCanceled || download.IsFaulted))
            .ContinueWith(t => InitializeViewModel())
            .ContinueWith(t => download.GetAwaiter().GetResult());
        }

        /// <summary>
        /// Read the new firmware version and send it to the controller
        /// </summary>
        /// <param name="fileName">The fully qualified path name of the new firmware file</param>
        /// <param name="controller">A <see cref="ProgressDialogController"/> to enable interaction of the progress dialog</param>
        private void DownloadFirmwareExecution(string fileName, ProgressDialogController controller)
        {
            if (controller.IsCanceled)
            {
                return;
            }

            var buffer = ReadBytesFromFile(fileName);

            // Rounds up to whole packets: a 1300-byte file gives 2 full packets plus a remainder,
            // 3 packets in total.
            var packets = buffer.Length / UpdateFirmwareArgs.ByteCountPerMsg;
            if (buffer.Length % UpdateFirmwareArgs.ByteCountPerMsg > 0)
            {
                packets++;
            }

            // The last packet is zero-padded to a full 512 bytes.
            var inputBuffer = new byte[packets * UpdateFirmwareArgs.ByteCountPerMsg];
            Array.Copy(buffer, inputBuffer, buffer.Length);

            controller.Maximum = packets;
            controller.Minimum = 0;
            controller.SetMessage(Messages.UpdateFirmwareDownloadingMsg);

            for (int index = 0; index < packets; index++)
            {
                var data = new ArraySegment<byte>(inputBuffer, index * UpdateFirmwareArgs.ByteCountPerMsg, UpdateFirmwareArgs.ByteCountPerMsg).ToArray();

                var args = new UpdateFirmwareArgs { Data = data };

                // The first packet carries the overwrite flag and the last carries the reboot and
                // use-new-firmware flags; a single-packet file sets all three on one packet.
                if (index == 0)
                {
                    args.IsOverwrite = true;
                }

                if (index == packets - 1)
                {
                    args.IsReboot = true;
                    args.IsUseNewFirmware = true;
                }

                _controller.WriteFirmwareToController(args);

                // Cancelling can stop the upload between packets, after some packets have already
                // been written.
                if (controller.IsCanceled)
                {
                    return;
                }

                controller.SetProgress(index + 1);
            }
        }

        /// <summary>
        /// Hold the progress dialog while the controller writes the new firmware
        /// </summary>
        /// <param name="controller">A <see cref="ProgressDialogController"/> to enable interaction of the progress dialog</param>
        private void LoadImage(ProgressDialogController controller)
        {
            controller.SetIndeterminate();
            controller.SetMessage(Messages.UpdateFirmwareInstallingMsg);

            // Waits up to 40 × 500 ms, which is 20 seconds, for the image to install.
            for (int index = 0; index < 40; index++)
            {
                if (controller.IsCanceled) break;
                System.Threading.Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Hold the progress dialog while the controller reboots
        /// </summary>
        /// <param name="controller">A <see cref="ProgressDialogController"/> to enable interaction of the progress dialog</param>
        private void EstablishComms(ProgressDialogController controller)
        {
            controller.SetIndeterminate();
            controller.SetMessage(Messages.UpdateFirmwareRebootingMsg);

            // Polls the connection for up to 20 seconds and stops as soon as the controller
            // answers.
            for (int index = 0; index < 40; index++)
            {
                if (controller.IsCanceled || _controller.TestConnection()) break;
                System.Threading.Thread.Sleep(500);
            }
        }

        private async void UpgradeCompleteMsg(bool isCanceled)
        {
            if (isCanceled)
            {
                return;
            }

            await _dialogCoordinator.ShowMessageAsync(this, Messages.ControllerFirmwareTitle, Messages.UpdateFirmwareSuccessMsg);
        }

        private byte[] ReadBytesFromFile(string fileName)
        {
            try
            {
                return File.ReadAllBytes(fileName);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception occurred reading file '{0}'.", fileName);
                throw;
            }
        }
    }
}
