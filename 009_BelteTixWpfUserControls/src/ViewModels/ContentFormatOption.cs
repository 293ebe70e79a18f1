using System.Collections.Generic;

namespace BelteTix.WpfUserControls.ViewModels
{
    /// <summary>
    /// Represents a content format option, containing both the display string and the format string.
    /// </summary>
    public class ContentFormatOption
    {
        /// <summary>
        /// The list of available formatting options.
        /// </summary>
        public static readonly List<ContentFormatOption> FormatOptions;

        /// <summary>
        /// Static constructor to initialize common formatting options.
        /// </summary>
        static ContentFormatOption()
        {
            // Display and format strings are paired by hand: "X.XX" matches "N2", which shows two
            // decimals, e.g. 1234.5 as "1,234.50" under an en-US culture. Add new entries as
            // matching pairs.
            FormatOptions = new List<ContentFormatOption>();
            FormatOptions.Add(new ContentFormatOption { DisplayStr = "X", FormatStr = "N0" });
            FormatOptions.Add(new ContentFormatOption { DisplayStr = "X.X", FormatStr = "N1" });
            FormatOptions.Add(new ContentFormatOption { DisplayStr = "X.XX", FormatStr = "N2" });
            FormatOptions.Add(new ContentFormatOption { DisplayStr = "X.XXX", FormatStr = "N3" });
        }

        /// <summary>
        /// The format string (e.g., "N0", "N1", "N2").
        /// </summary>
        public string FormatStr { get; set; }

        /// <summary>
        /// The display string (e.g., "X", "X.X", "X.XX").
        /// </summary>
        public string DisplayStr { get; set; }
    }
}
