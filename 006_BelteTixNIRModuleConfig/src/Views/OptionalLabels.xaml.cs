namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for OptionalLabels.xaml
    /// </summary>
    public partial class OptionalLabels
    {
        public OptionalLabels()
        {
            InitializeComponent();
        }
    }
}
