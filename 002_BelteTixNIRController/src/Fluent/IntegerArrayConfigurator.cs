using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Configuration of Array and its behavior
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class IntegerArrayConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        /// <summary>
        /// Selecting integer elements installs the adapter that reads them.
        /// </summary>
        internal IntegerArrayConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            _propConfiguration.Adapter = new IntegerArrayAdapter(_propConfiguration);
        }

        #endregion Internal Constructors
        #region Internal Methods

        /// <summary>
        /// When a property is of type array this value 
        /// holds the array slot at which the first element parsed from the source is placed.
        /// </summary>
        /// <param name="index">Tells the array slot of the first element read from source.</param>
        /// <returns></returns>
        public IntegerArrayConfigurator<T> StartingIndex(int index)
        {
            _propConfiguration.ArrayStartIndex = index;
            // The elements read fill the slots from index to the end of the array.
            _propConfiguration.ElementCount = _propConfiguration.ArrayLength - index;
            return this;
        }

        #endregion Internal Methods
    }
}
