namespace BelteTix.FlyoutManager
{
    public static class FlyoutRegionNames
    {
        /// <summary>
        /// The region that holds the flyouts; the shell's flyouts host must carry this region name.
        /// </summary>
        public const string FlyoutRegion = "FlyoutRegion";
    }
}
