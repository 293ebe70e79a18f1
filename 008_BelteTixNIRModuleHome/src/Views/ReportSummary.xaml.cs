namespace BelteTix.NIR.ModuleHome.Views
{
    /// <summary>
    /// Interaction logic for ReportSummary.xaml
    /// </summary>
    public partial class ReportSummary
    {
        public ReportSummary()
        {
            InitializeComponent();
        }
    }
}
