namespace BelteTix.NIR.ModuleConfig.Views
{
    /// <summary>
    /// Interaction logic for SetupAutoShifts.xaml
    /// </summary>
    public partial class SetupAutoShifts
    {
        public SetupAutoShifts()
        {
            InitializeComponent();
        }
    }
}
