namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for ProductGeneral.xaml
    /// </summary>
    public partial class ProductGeneral
    {
        public ProductGeneral()
        {
            InitializeComponent();
        }
    }
}
