/*
 * Installs an IntegerAdapter for a property and optionally sets an amount to subtract from its
 * value.
 */
using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Fluent setup configurator for integers
    /// </summary>
    public class IntegerConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        internal IntegerConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            _propConfiguration.Adapter = new IntegerAdapter(_propConfiguration);
        }

        #endregion Internal Constructors
        #region Internal Methods

        /// <summary>
        /// Value to subtract from the integer
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public IntegerConfigurator<T> Subtract(int value)
        {
            // PropertyConfiguration.GetValue subtracts this only when it is above zero and the
            // property value is an int, before the adapter sees it: value 10 with Subtract(3) is
            // handed on as 7.
            _propConfiguration.Subtract = value;
            return this;
        }
        #endregion Internal Methods
    }
}
