namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for ConfigShell.xaml
    /// </summary>
    public partial class ConfigShell
    {
        public ConfigShell()
        {
            InitializeComponent();
        }
    }
}
