namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    /// <summary>
    /// ProductData.CalFilter values: M1 selects the M1 measurement set, any other value M2.
    /// </summary>
    public enum CalFilterMode : byte
    {
        M1 = 0,
        M2 = 1
    }
}
