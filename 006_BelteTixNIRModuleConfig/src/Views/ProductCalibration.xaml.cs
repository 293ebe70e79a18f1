namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for ProductCalibration.xaml
    /// </summary>
    public partial class ProductCalibration
    {
        public ProductCalibration()
        {
            InitializeComponent();
        }
    }
}
