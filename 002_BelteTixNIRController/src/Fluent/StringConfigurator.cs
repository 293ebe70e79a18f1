/*
 * Attaches a StringAdapter to the given property configuration, which it shares with
 * BaseConfigurator, and stores a caller-supplied skip count on that same configuration.
 */
using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Manages adapter configuration for String properties
    /// </summary>
    public class StringConfigurator<T> : BaseConfigurator<T>
    {
        private readonly PropertyConfiguration<T> _propConfiguration;

        internal StringConfigurator(PropertyConfiguration<T> propConfiguration)
            : base(propConfiguration)
        {
            _propConfiguration = propConfiguration;
            // The adapter is given this configuration, so it sees the Skip value set after
            // construction.
            _propConfiguration.Adapter = new StringAdapter(_propConfiguration);
        }

        /// <summary>
        /// Unlike the chainable setters, this returns void and so ends the chain.
        /// </summary>
        public void SkipItem(int value)
        {
            _propConfiguration.Skip = value;
        }
    }
}
