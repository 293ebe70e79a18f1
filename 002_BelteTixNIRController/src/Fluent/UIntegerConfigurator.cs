/*
 * Attaches a UIntegerAdapter to the property configuration at construction and offers a chainable
 * call that stores a subtract value on that configuration.
 */
using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    public class UIntegerConfigurator<T>
    {
        private readonly PropertyConfiguration<T> _propConfiguration;


        internal UIntegerConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            // The adapter holds the same configuration, so it sees a later Subtract call.
            _propConfiguration.Adapter = new UIntegerAdapter(_propConfiguration);
        }

        /// <summary>
        /// Returns this, so more calls can be chained after it.
        /// </summary>
        public UIntegerConfigurator<T> Subtract(int value)
        {
            _propConfiguration.Subtract = value;
            return this;
        }
    }
}
