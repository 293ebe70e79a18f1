namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    /// <summary>
    /// Interaction logic for DiagShell.xaml
    /// </summary>
    public partial class DiagShell
    {
        public DiagShell()
        {
            InitializeComponent();
        }
    }
}
