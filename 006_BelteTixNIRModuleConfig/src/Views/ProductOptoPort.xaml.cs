namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for ProductOptoPort.xaml
    /// </summary>
    public partial class ProductOptoPort
    {
        public ProductOptoPort()
        {
            InitializeComponent();
        }
    }
}
