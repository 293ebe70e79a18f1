/*
 * Holds the PropertyConfiguration shared by the byte and byte-array configurators that derive from
 * it; it exposes nothing and adds no behaviour of its own.
 */
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Base of the fluent setup configurators
    /// </summary>
    public class BaseConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Public Constructors

        public BaseConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
        }

        #endregion Public Constructors
    }
}
