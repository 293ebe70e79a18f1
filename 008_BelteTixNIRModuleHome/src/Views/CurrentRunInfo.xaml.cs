namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for CurrentRunInfo.xaml
    /// </summary>
    public partial class CurrentRunInfo
    {
        public CurrentRunInfo()
        {
            InitializeComponent();
        }
    }
}
