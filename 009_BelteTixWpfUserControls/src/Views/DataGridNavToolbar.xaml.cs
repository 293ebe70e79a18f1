namespace BelteTix.WpfUserControls.Views
{
    /// <summary>
    /// Interaction logic for DataGridNavToolbar.xaml
    /// </summary>
    public partial class DataGridNavToolbar
    {
        public DataGridNavToolbar()
        {
            InitializeComponent();
        }
    }
}
