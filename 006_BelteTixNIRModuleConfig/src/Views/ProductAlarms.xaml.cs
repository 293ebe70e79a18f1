namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for ProductAlarms.xaml
    /// </summary>
    public partial class ProductAlarms
    {
        public ProductAlarms()
        {
            InitializeComponent();
        }
    }
}
