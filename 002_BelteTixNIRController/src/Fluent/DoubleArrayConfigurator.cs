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
        /// Index within the source bytes at which the first array element is read.
        /// </summary>
        public DoubleArrayConfigurator<T> StartingIndex(int index)
        {
            _propConfiguration.ArrayStartIndex = index;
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
