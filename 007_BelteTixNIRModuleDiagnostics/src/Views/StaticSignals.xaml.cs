namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    /// <summary>
    /// Interaction logic for StaticSignals.xaml
    /// </summary>
    public partial class StaticSignals
    {
        public StaticSignals()
        {
            InitializeComponent();
        }
    }
}
