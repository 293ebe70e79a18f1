namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    /// <summary>
    /// Interaction logic for AppLogsFilter.xaml
    /// </summary>
    public partial class AppLogsFilter
    {
        public AppLogsFilter()
        {
            InitializeComponent();
        }
    }
}
