namespace BelteTix.WpfUserControls.Views
{
    /// <summary>
    /// Interaction logic for LastValue.xaml
    /// </summary>
    public partial class LastValue
    {
        public LastValue()
        {
            InitializeComponent();
        }
    }
}
