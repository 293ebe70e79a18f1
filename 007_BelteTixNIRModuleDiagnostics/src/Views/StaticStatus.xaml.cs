namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    /// <summary>
    /// Interaction logic for StaticStatus.xaml
    /// </summary>
    public partial class StaticStatus
    {
        public StaticStatus()
        {
            InitializeComponent();
        }
    }
}
