/*
 * Attaches a StringArrayAdapter to the property configuration it is given, which it shares with
 * BaseConfigurator, and lets callers set a skip count on that configuration.
 */
using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Manages adapter configuration for StringArray properties
    /// </summary>
    public class StringArrayConfigurator<T> : BaseConfigurator<T>
    {
        private readonly PropertyConfiguration<T> _propConfiguration;

        internal StringArrayConfigurator(PropertyConfiguration<T> propConfiguration)
            : base(propConfiguration)
        {
            _propConfiguration = propConfiguration;
            // The adapter holds this configuration, so the Skip value set later is visible to it.
            _propConfiguration.Adapter = new StringArrayAdapter(_propConfiguration);
        }

        /// <summary>
        /// Returns void, so this call must come last in a fluent chain.
        /// </summary>
        public void SkipItem(int value)
        {
            _propConfiguration.Skip = value;
        }
    }
}
