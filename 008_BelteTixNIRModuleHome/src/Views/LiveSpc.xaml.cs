namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for LiveSpc.xaml
    /// </summary>
    public partial class LiveSpc
    {
        public LiveSpc()
        {
            InitializeComponent();
        }
    }
}
