namespace BelteTix.WpfUserControls.Views
{
    /// <summary>
    /// Interaction logic for HistogramDataHorz.xaml
    /// </summary>
    public partial class HistogramDataHorz
    {
        public HistogramDataHorz()
        {
            InitializeComponent();
        }
    }
}
