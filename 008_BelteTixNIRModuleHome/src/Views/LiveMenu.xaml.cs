namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for LiveMenu.xaml
    /// </summary>
    public partial class LiveMenu
    {
        public LiveMenu()
        {
            InitializeComponent();
        }
    }
}
