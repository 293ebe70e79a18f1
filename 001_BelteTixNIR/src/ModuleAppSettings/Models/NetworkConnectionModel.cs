namespace BelteTix.NIR.ModuleAppSettings.Models
{
    /// <summary>
    /// The controller connection as the application settings hold it.
    /// </summary>
    public class NetworkConnectionModel
    {
        public string HostName { get; set; }

        public int TcpipTimeout { get; set; }

        public bool IsDemoMode { get; set; }
    }
}
