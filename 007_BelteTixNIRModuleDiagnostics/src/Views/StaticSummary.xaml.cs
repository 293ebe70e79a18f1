namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    /// <summary>
    /// Interaction logic for StaticSummary.xaml
    /// </summary>
    public partial class StaticSummary
    {
        public StaticSummary()
        {
            InitializeComponent();
        }
    }
}
