/*
 * Second step of array setup: picks the element type of an array property and hands the shared
 * PropertyConfiguration on to a typed configurator. Each OfType method sets ElementCount and,
 * except for bytes, ElementByteSize. It then builds the typed configurator, whose constructor
 * installs the adapter. ClassConfiguration.ObjectFrom later reads ElementByteSize * ElementCount
 * bytes from SourceIndex.
 */
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Configures array options
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ArrayConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        internal ArrayConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
        }

        #endregion Internal Constructors

        #region Internal Methods

        /// <summary>
        /// Configures the underlying type to be byte
        /// </summary>
        /// <returns>ByteArrayConfigurator</returns>
        public ByteArrayConfigurator<T> OfTypeByte()
        {
            // The whole ArrayLength is read, and ByteArrayConfigurator then fixes ElementByteSize
            // at 1, so ArrayLength 8 reads 8 bytes.
            _propConfiguration.ElementCount = _propConfiguration.ArrayLength;
            return new ByteArrayConfigurator<T>(_propConfiguration);
        }

        /// <summary>
        /// Configure the byte array by setting the type to bytes
        /// </summary>
        /// <param name="elementCount">Number of elements</param>
        /// <returns>ByteArrayConfigurator</returns>
        public ByteArrayConfigurator<T> OfTypeByte(int elementCount)
        {
            // Lets fewer bytes be read than the array holds: ArrayLength 10 with elementCount 6
            // reads 6 bytes from SourceIndex.
            _propConfiguration.ElementCount = elementCount;
            return new ByteArrayConfigurator<T>(_propConfiguration);
        }

        public StringArrayConfigurator<T> OfTypeString(int size)
        {
            _propConfiguration.ElementByteSize = size;
            _propConfiguration.ElementCount = _propConfiguration.ArrayLength;
            return new StringArrayConfigurator<T>(_propConfiguration);
        }

        public IntegerArrayConfigurator<T> OfTypeInt(int byteSize)
        {
            // With ArrayLength 4, OfTypeInt(2) makes ObjectFrom read 2 * 4 = 8 bytes.
            _propConfiguration.ElementByteSize = byteSize;
            _propConfiguration.ElementCount = _propConfiguration.ArrayLength;
            return new IntegerArrayConfigurator<T>(_propConfiguration);
        }

        public UIntegerArrayConfigurator<T> OfTypeUInt(int byteSize)
        {
            _propConfiguration.ElementByteSize = byteSize;
            _propConfiguration.ElementCount = _propConfiguration.ArrayLength;
            return new UIntegerArrayConfigurator<T>(_propConfiguration);
        }

        public DoubleArrayConfigurator<T> OfTypeDouble(int byteSize)
        {
            _propConfiguration.ElementByteSize = byteSize;
            _propConfiguration.ElementCount = _propConfiguration.ArrayLength;
            return new DoubleArrayConfigurator<T>(_propConfiguration);
        }

        public ArrayOfTypeConfigurator<T> OfArrayType<K>()
        {
            // ElementCount and ElementByteSize stay as they were; the new configurator installs an
            // ArrayOfTypeAdapter on the same configuration.
            return new ArrayOfTypeConfigurator<T>(_propConfiguration);
        }
        #endregion Internal Methods
    }
}
