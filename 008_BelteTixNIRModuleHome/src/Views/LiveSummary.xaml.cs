namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for LiveSummary.xaml
    /// </summary>
    public partial class LiveSummary
    {
        public LiveSummary()
        {
            InitializeComponent();
        }
    }
}
