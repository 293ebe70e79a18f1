namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for OptimizeProductHistogram.xaml
    /// </summary>
    public partial class OptimizeProductHistogram
    {
        public OptimizeProductHistogram()
        {
            InitializeComponent();
        }
    }
}
