namespace BelteTix.WpfUserControls.Helpers
{
    /// <summary>
    /// States shared by the configuration pages' save buttons.
    /// </summary>
    public static class ButtonHelper
    {
        public enum SaveButtonState
        {
            Disabled,
            InProcess,
            Success
        }
    }
}
