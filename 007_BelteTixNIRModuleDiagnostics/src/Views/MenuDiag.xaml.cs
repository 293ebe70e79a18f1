/*
 * Code-behind for a menu view that clears its MahApps dialog registration when the view unloads.
 */
using MahApps.Metro.Controls.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    public partial class MenuDiag : UserControl
    {
        public MenuDiag()
        {
            InitializeComponent();
            this.Unloaded += (object sender, RoutedEventArgs args) => 
            {
                DialogParticipation.SetRegister(this, null);
            };
        }
    }
}
