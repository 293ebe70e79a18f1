namespace BelteTix.WpfUserControls.Views
{
    /// <summary>
    /// Interaction logic for ConstituentValue.xaml
    /// </summary>
    public partial class ConstituentValue
    {
        public ConstituentValue()
        {
            InitializeComponent();
        }
    }
}
