using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Fluent setup configurator for arrays of a complex type
    /// </summary>
    public class ArrayOfTypeConfigurator<T>
    {
        #region Private Fields

        /// <summary>
        /// Shared configuration object; this class only fills in its settings.
        /// </summary>
        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        internal ArrayOfTypeConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            // Creating the configurator sets the adapter, overwriting the one cleared by
            // ToArrayOfLength.
            _propConfiguration.Adapter = new ArrayOfTypeAdapter(_propConfiguration);
        }

        #endregion Internal Constructors

        #region Public Methods

        /// <summary>
        /// Array slot at which the first element read from the source bytes is placed.
        /// </summary>
        public ArrayOfTypeConfigurator<T> StartingIndex(int index)
        {
            _propConfiguration.ArrayStartIndex = index;
            return this;
        }

        #endregion Public Methods
    }
}
