namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for SystemSetup.xaml
    /// </summary>
    public partial class SystemSetup
    {
        public SystemSetup()
        {
            InitializeComponent();
        }
    }
}
