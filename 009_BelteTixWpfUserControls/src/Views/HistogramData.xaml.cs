namespace BelteTix.WpfUserControls.Views
{
    /// <summary>
    /// Interaction logic for HistogramData.xaml
    /// </summary>
    public partial class HistogramData
    {
        public HistogramData()
        {
            InitializeComponent();
        }
    }
}
