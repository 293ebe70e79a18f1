namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for HomeShell.xaml
    /// </summary>
    public partial class HomeShell
    {
        public HomeShell()
        {
            InitializeComponent();
        }
    }
}
