namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for OptimizeProduct.xaml
    /// </summary>
    public partial class OptimizeProduct
    {
        public OptimizeProduct()
        {
            InitializeComponent();
        }
    }
}
