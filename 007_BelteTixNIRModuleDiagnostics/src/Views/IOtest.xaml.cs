namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    /// <summary>
    /// Interaction logic for IOtest.xaml
    /// </summary>
    public partial class IOtest
    {
        public IOtest()
        {
            InitializeComponent();
        }
    }
}
