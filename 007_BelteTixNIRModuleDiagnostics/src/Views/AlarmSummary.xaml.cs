namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    /// <summary>
    /// Interaction logic for AlarmSummary.xaml
    /// </summary>
    public partial class AlarmSummary
    {
        public AlarmSummary()
        {
            InitializeComponent();
        }
    }
}
