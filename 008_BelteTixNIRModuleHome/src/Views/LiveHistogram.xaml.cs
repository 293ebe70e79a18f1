namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for LiveHistogram.xaml
    /// </summary>
    public partial class LiveHistogram
    {
        public LiveHistogram()
        {
            InitializeComponent();
        }
    }
}
