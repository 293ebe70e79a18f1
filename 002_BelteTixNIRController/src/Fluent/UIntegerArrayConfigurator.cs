using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Fluent setup configurator for unsigned integer arrays
    /// </summary>
    public class UIntegerArrayConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        /// <summary>
        /// Selecting unsigned elements installs the adapter that reads them.
        /// </summary>
        internal UIntegerArrayConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            _propConfiguration.Adapter = new UIntegerArrayAdapter(_propConfiguration);
        }

        #endregion Internal Constructors

        /// <summary>
        /// Array slot at which the first element read from the source bytes is placed.
        /// </summary>
        public UIntegerArrayConfigurator<T> StartingIndex(int index)
        {
            _propConfiguration.ArrayStartIndex = index;
            // The elements read fill the slots from index to the end of the array.
            _propConfiguration.ElementCount = _propConfiguration.ArrayLength - index;
            return this;
        }
    }
}
