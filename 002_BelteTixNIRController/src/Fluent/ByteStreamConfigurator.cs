using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;
using System.Linq.Expressions;
using System.Net;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Fluent setup configurator
    /// </summary>
    public class ByteStreamConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        internal ByteStreamConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            // A byte array adapter is the default until a conversion method replaces it.
            _propConfiguration.Adapter = new ByteArrayAdapter(propConfiguration);
        }

        #endregion Internal Constructors

        #region Internal Methods

        /// <summary>
        /// Convert the incomming byte stream to the supplied type.
        /// In the case of a select double conversion.
        /// </summary>
        /// <param name="byteSize">byte byteSize</param>
        /// <returns>DoubleConfigurator</returns>
        public DoubleConfigurator<T> ToDouble(int byteSize)
        {
            _propConfiguration.ElementByteSize = byteSize;
            return new DoubleConfigurator<T>(_propConfiguration);
        }

        /// <summary>
        /// Convert the incomming byte stream to a string.
        /// </summary>
        /// <param name="byteSize">byte byteSize</param>
        /// <returns>StringConfigurator</returns>
        public StringConfigurator<T> ToString(int byteSize)
        {
            _propConfiguration.ElementByteSize = byteSize;
            return new StringConfigurator<T>(_propConfiguration);
        }

        /// <summary>
        /// Convert the incomming byte stream to boolean
        /// </summary>
        /// <returns>Boolean setup configurator object</returns>
        public BooleanConfigurator<T> ToBoolean()
        {
            return new BooleanConfigurator<T>(_propConfiguration);
        }

        /// <summary>
        /// Convert the incomming byte stream to the supplied integer type.
        /// </summary>
        /// <param name="byteSize">byte byteSize</param>
        /// <returns>IntegerConfigurator</returns>
        public IntegerConfigurator<T> ToInteger(int byteSize)
        {
            _propConfiguration.ElementByteSize = byteSize;
            return new IntegerConfigurator<T>(_propConfiguration);
        }

        /// <summary>
        /// Convert the incomming byte stream to the supplied integer type.
        /// </summary>
        /// <param name="byteSize">byte byteSize</param>
        /// <returns>UIntegerConfigurator</returns>
        public UIntegerConfigurator<T> ToUInteger(int byteSize)
        {
            _propConfiguration.ElementByteSize = byteSize;
            return new UIntegerConfigurator<T>(_propConfiguration);
        }

        /// <summary>
        /// Convert the incomming byte stream to the supplied IPAddress
        /// </summary>
        /// <returns>IpAddressConfigurator</returns>
        public IpAddressConfigurator<T> ToIpAddress()
        {
            return new IpAddressConfigurator<T>(_propConfiguration);
        }

        /// <summary>
        /// Convert the incomming byte stream to the supplied enum
        /// </summary>
        /// <returns>EnumConfigurator</returns>
        public EnumConfigurator<T> ToEnum()
        {
            return new EnumConfigurator<T>(_propConfiguration);
        }

        /// <summary>
        /// Convert the incomming byte stream to byte(s)
        /// </summary>
        /// <returns>ByteConfigurator</returns>
        public ByteConfigurator<T> ToByte()
        {
            return new ByteConfigurator<T>(_propConfiguration);
        }

        /// <summary>
        /// Convert the incomming byte stream to the supplied date time
        /// </summary>
        /// <returns>DateTimeConfigurator</returns>
        public DateTimeConfigurator<T> ToDateTime(int size)
        {
            _propConfiguration.ElementByteSize = size;
            return new DateTimeConfigurator<T>(_propConfiguration);
        }

        /// <summary>
        /// Array will probably contain multiple readings.
        /// Sets the number of elements in the array.
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public ArrayConfigurator<T> ToArrayOfLength(int length)
        {
            // The adapter is cleared here and has to be set by one of the element type selections.
            _propConfiguration.ArrayLength = length;
            _propConfiguration.Adapter = null;
            return new ArrayConfigurator<T>(_propConfiguration);
        }
        #endregion Internal Methods
    }
}
