using System;
using System.Collections.Generic;
using System.Windows;
using BelteTix.NIR.ViewModels;
using MahApps.Metro.Controls;

namespace BelteTix.NIR.Views
{
    /// <summary>
    /// Interaction logic for Shell.xaml
    /// </summary>
    public partial class Shell
    {
        public Shell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The application's log target from Info up (MethodCallLogHelper): the latest entry is
        /// shown in the main window's status line.
        /// </summary>
        public static void LogMethod(string level, string message)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Application.Current.MainWindow is Shell shell)
                    shell.StatusText.Text = $"{level}: {message}";
            }));
        }

        private void OnMenuItemClick(object sender, ItemClickEventArgs e)
            => ((ShellViewModel)DataContext).NavigateCmd.Execute(((KeyValuePair<string, string>)e.ClickedItem).Value);
    }
}
