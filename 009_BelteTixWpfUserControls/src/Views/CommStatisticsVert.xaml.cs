namespace BelteTix.WpfUserControls.Views
{
    /// <summary>
    /// Interaction logic for CommStatisticsVert.xaml
    /// </summary>
    public partial class CommStatisticsVert
    {
        public CommStatisticsVert()
        {
            InitializeComponent();
        }
    }
}
