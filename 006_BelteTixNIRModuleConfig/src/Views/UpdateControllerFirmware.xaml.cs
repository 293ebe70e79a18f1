/*
 * Code-behind for the firmware update view. The view registers its DataContext as a MahApps dialog
 * participant while it is loaded. A button opens a file picker for .bin firmware files, then shows
 * the chosen path and passes it to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using BelteTix.NIR.ModuleConfig.ViewModels;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;

namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for UpdateControllerFirmware.xaml
    /// </summary>
    public partial class UpdateControllerFirmware
    {
        public UpdateControllerFirmware()
        {
            InitializeComponent();
            // Registration lets a dialog coordinator called with the view model as context find
            // this view; it is removed again on Unloaded.
            Loaded += (sender, args) => DialogParticipation.SetRegister(this, DataContext);
            Unloaded += (sender, args) => DialogParticipation.SetRegister(this, null);
        }

        private void OpenFileDialogClick(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                DefaultExt = ".bin",
                Filter =  "Firmware files (.bin)|*.bin"
            };

            var result = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, and both false and null, meaning the dialog was
            // cancelled, leave the current selection as it was.
            if (result != true)
            {
                return;
            }

            var filename = openFileDialog.FileName;
            // The cast throws InvalidCastException if the DataContext is not an
            // UpdateControllerFirmwareViewModel.
            SelectedFileName.Content = filename;
            ((UpdateControllerFirmwareViewModel)DataContext).FirmwareFilePath = filename;
        }
    }
}
