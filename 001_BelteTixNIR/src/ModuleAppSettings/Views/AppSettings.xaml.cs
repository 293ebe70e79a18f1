namespace BelteTix.NIR.ModuleAppSettings.Views
{
    /// <summary>
    /// Interaction logic for AppSettings.xaml
    /// </summary>
    public partial class AppSettings
    {
        public AppSettings()
        {
            InitializeComponent();
        }
    }
}
