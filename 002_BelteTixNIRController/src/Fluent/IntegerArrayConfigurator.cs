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
        /// holds the index value at which the parsing should start at when parsing an array of values.
        /// </summary>
        /// <param name="index">Tells the index start position when reading an array from source.</param>
        /// <returns></returns>
        public IntegerArrayConfigurator<T> StartingIndex(int index)
        {
            _propConfiguration.ArrayStartIndex = index;
            return this;
        }

        #endregion Internal Methods
    }
}
