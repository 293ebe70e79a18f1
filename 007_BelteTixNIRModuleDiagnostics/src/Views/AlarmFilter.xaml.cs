namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    /// <summary>
    /// Interaction logic for AlarmFilter.xaml
    /// </summary>
    public partial class AlarmFilter
    {
        public AlarmFilter()
        {
            InitializeComponent();
        }
    }
}
