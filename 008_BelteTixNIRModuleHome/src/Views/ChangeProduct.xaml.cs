namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for ChangeProduct.xaml
    /// </summary>
    public partial class ChangeProduct
    {
        public ChangeProduct()
        {
            InitializeComponent();
        }
    }
}
