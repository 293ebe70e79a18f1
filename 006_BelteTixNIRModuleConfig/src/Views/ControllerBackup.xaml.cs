namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for ControllerBackup.xaml
    /// </summary>
    public partial class ControllerBackup
    {
        public ControllerBackup()
        {
            InitializeComponent();
        }
    }
}
