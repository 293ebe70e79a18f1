namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for ConfigMenu.xaml
    /// </summary>
    public partial class ConfigMenu
    {
        public ConfigMenu()
        {
            InitializeComponent();
        }
    }
}
