/*
 * Names the UI regions that this module's views fill.
 */
namespace BelteTix.NIR.ModuleConfig
{
	public class ConfigRegionNames
	{
		public static string                  ConfigMainRegion       = "ConfigMain";
		public static string                  ConfigProductTabRegion = "ConfigProductTabRegion";
		public static string				  OptimizeHistRegion	 = "OptimizeHistRegion";
		/// <summary>
		/// Takes the field values once, at type initialization, so reassigning a field later leaves
		/// this array unchanged.
		/// </summary>
		public static readonly string[] Regions = 
		{
			ConfigMainRegion,
			ConfigProductTabRegion,
			OptimizeHistRegion
		};
	}
}
