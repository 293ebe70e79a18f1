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
        /// Index within the source bytes at which the first array element is read.
        /// </summary>
        public UIntegerArrayConfigurator<T> StartingIndex(int index)
        {
            _propConfiguration.ArrayStartIndex = index;
            return this;
        }
    }
}
