/*
 * Ends a date setup by installing a DateTimeAdapter on the property's configuration.
 */
using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Date Time configurator
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DateTimeConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        internal DateTimeConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            // The adapter receives the same configuration object, so the byte size that ToDateTime
            // sets before this constructor runs is visible to it.
            _propConfiguration.Adapter = new DateTimeAdapter(_propConfiguration);
        }

        #endregion Internal Constructors
    }
}
