namespace BelteTix.WpfUserControls.Views
{
    /// <summary>
    /// Interaction logic for TemperatureValue.xaml
    /// </summary>
    public partial class TemperatureValue
    {
        public TemperatureValue()
        {
            InitializeComponent();
        }
    }
}
