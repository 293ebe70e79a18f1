namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    /// <summary>
    /// Interaction logic for CalibrateAoChannel.xaml
    /// </summary>
    public partial class CalibrateAoChannel
    {
        public CalibrateAoChannel()
        {
            InitializeComponent();
        }
    }
}
