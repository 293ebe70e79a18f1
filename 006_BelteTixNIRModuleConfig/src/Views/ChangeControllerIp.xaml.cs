namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for ChangeControllerIp.xaml
    /// </summary>
    public partial class ChangeControllerIp
    {
        public ChangeControllerIp()
        {
            InitializeComponent();
        }
    }
}
