using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Fluent setup configurator for double arrays
    /// </summary>
    public class DoubleArrayConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        internal DoubleArrayConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            // Selecting double elements installs the adapter that reads them.
            _propConfiguration.Adapter = new DoubleArrayAdapter(_propConfiguration);
        }

        #endregion Internal Constructors

        #region Internal Methods

        /// <summary>
        /// Array slot at which the first element read from the source bytes is placed.
        /// </summary>
        public DoubleArrayConfigurator<T> StartingIndex(int index)
        {
            _propConfiguration.ArrayStartIndex = index;
            // The elements read fill the slots from index to the end of the array.
            _propConfiguration.ElementCount = _propConfiguration.ArrayLength - index;
            return this;
        }

        /// <summary>
        /// Double conversion emulation
        /// </summary>
        public DoubleArrayConfigurator<T> DivideBy(int scale)
        {
            _propConfiguration.Scale = scale;
            return this;
        }

        #endregion Internal Methods
    }
}
