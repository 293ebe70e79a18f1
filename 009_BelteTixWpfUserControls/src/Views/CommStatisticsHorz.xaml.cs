namespace BelteTix.WpfUserControls.Views
{
    /// <summary>
    /// Interaction logic for CommStatisticsHorz.xaml
    /// </summary>
    public partial class CommStatisticsHorz
    {
        public CommStatisticsHorz()
        {
            InitializeComponent();
        }
    }
}
