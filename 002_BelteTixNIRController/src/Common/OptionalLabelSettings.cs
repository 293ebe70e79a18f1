/*
 * Holds the enable flag, title and 30 label strings for one optional label.
 */
using System;

namespace BelteTix.NIR.Controller.Common
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", MessageId = "Settings")]
    [Serializable]
    public class OptionalLabelSettings
    {
        private const String InvalidSelection = "Unknown";

        public OptionalLabelSettings()
        {
            // Labels start as empty strings, not nulls. The array itself cannot be replaced from
            // outside because of the private setter, but its elements can still be changed.
            Labels = new String[30];
            for (var i = 0; i < Labels.Length; i++)
            {
                Labels[i] = String.Empty;
            }
        }

        public virtual Boolean IsEnabled { get; set; }

        public virtual String[] Labels { get; private set; }

        public virtual String LabelTitle { get; set; }
    }
}
