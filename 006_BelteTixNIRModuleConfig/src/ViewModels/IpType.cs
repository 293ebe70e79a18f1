namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    /// <summary>
    /// How the controller gets its IP address.
    /// </summary>
    public enum IpType
    {
        Dhcp,
        Static
    }
}
