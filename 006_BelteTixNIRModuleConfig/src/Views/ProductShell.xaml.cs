namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for ProductShell.xaml
    /// </summary>
    public partial class ProductShell
    {
        public ProductShell()
        {
            InitializeComponent();
        }
    }
}
