namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for OptimizeProductScanFrameHistogram.xaml
    /// </summary>
    public partial class OptimizeProductScanFrameHistogram
    {
        public OptimizeProductScanFrameHistogram()
        {
            InitializeComponent();
        }
    }
}
