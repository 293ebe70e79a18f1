namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    /// <summary>
    /// Interaction logic for AppLogs.xaml
    /// </summary>
    public partial class AppLogs
    {
        public AppLogs()
        {
            InitializeComponent();
        }
    }
}
