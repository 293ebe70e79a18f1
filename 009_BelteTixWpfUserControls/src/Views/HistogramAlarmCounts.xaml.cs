namespace BelteTix.WpfUserControls.Views
{
    /// <summary>
    /// Interaction logic for HistogramAlarmCounts.xaml
    /// </summary>
    public partial class HistogramAlarmCounts
    {
        public HistogramAlarmCounts()
        {
            InitializeComponent();
        }
    }
}
