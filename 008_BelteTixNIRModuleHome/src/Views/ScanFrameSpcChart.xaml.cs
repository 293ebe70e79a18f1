namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for ScanFrameSpcChart.xaml
    /// </summary>
    public partial class ScanFrameSpcChart
    {
        public ScanFrameSpcChart()
        {
            InitializeComponent();
        }
    }
}
