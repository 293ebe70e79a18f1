namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for HomeProductSpcChart.xaml
    /// </summary>
    public partial class HomeProductSpcChart
    {
        public HomeProductSpcChart()
        {
            InitializeComponent();
        }
    }
}
