namespace BelteTix.NIR.ModuleDiagnostics.Views
{
    /// <summary>
    /// Interaction logic for StaticHealth.xaml
    /// </summary>
    public partial class StaticHealth
    {
        public StaticHealth()
        {
            InitializeComponent();
        }
    }
}
