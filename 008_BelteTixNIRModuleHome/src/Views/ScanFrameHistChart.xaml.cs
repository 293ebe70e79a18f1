namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for ScanFrameHistChart.xaml
    /// </summary>
    public partial class ScanFrameHistChart
    {
        public ScanFrameHistChart()
        {
            InitializeComponent();
        }
    }
}
