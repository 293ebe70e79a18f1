namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    /// <summary>
    /// The calibration filters a product can select, as stored in ProductData.CalFilter.
    /// </summary>
    public enum FilterNames : byte
    {
        M1 = 0,
        M2 = 1
    }
}
