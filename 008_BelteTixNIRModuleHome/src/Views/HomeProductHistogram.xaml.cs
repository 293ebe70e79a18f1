namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for HomeProductHistogram.xaml
    /// </summary>
    public partial class HomeProductHistogram
    {
        public HomeProductHistogram()
        {
            InitializeComponent();
        }
    }
}
