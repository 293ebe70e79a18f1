/*
 * Attaches an IpAddressAdapter to the shared property configuration when constructed, then offers
 * a chainable setter for the element byte size.
 */
using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Manages adapter configuration for IpAddress properties
    /// </summary>
    public class IpAddressConfigurator<T>
    {
        private readonly PropertyConfiguration<T> _propConfiguration;

        internal IpAddressConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            // The adapter receives the same configuration object, so it sees the value that
            // ByteCount sets later.
            _propConfiguration.Adapter = new IpAddressAdapter(_propConfiguration);
        }

        public IpAddressConfigurator<T> ByteCount(int size)
        {
            // Returning this lets ByteCount be chained.
            _propConfiguration.ElementByteSize = size;
            return this;
        }
    }
}
