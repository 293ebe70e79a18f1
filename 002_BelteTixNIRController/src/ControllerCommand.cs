using System;
using BelteTix.NIR.Controller.Helper;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace BelteTix.NIR.Controller
{
    /// <summary>
    /// Send mappings place arguments in the request, and response mappings parse the reply.
    /// </summary>
    public class ControllerCommand : IControllerCommand
    {
        #region Private fields
        private byte[] _commandBuffer;
        private readonly int _responseBytesCount;
        private readonly int _sendBytesCount;
        private readonly IVersionRange _version;
        private readonly Dictionary<IClassConfiguration, int> _sendDictionary = new Dictionary<IClassConfiguration, int>();
        private readonly List<ControllerPropertyInfo> _responseList = new List<ControllerPropertyInfo>();

        #endregion Private fields

        #region Constructors

        public ControllerCommand(byte commandHeader, int sendBytesCount, int responseBytesCount, double minVersion = 0d, double maxVersion = 99.99)
        {
            _version = new VersionRange(minVersion, maxVersion);
            CommandHeader = commandHeader;
            _responseBytesCount = responseBytesCount;
            _sendBytesCount = sendBytesCount;

            // Builds the header-only buffer so CommandBuffer is valid before any arguments.
            // sendBytesCount must be at least 1.
            ComposeCommandBuffer();
        }

        #endregion Constructors

        #region Public Methods

        public void AddSendMapping(IClassConfiguration configuration, int writeOffset)
        {
            // Adding the same configuration twice throws ArgumentException.
            _sendDictionary.Add(configuration, writeOffset);
        }

        public void AddResponseMapping(IClassConfiguration configuration, int responseOffset, string referenceName = null)
        {
            // No PropertyInfo is stored, so the target property is found by type and, when given,
            // by referenceName.
            _responseList.Add(new ControllerPropertyInfo(configuration, responseOffset, null, referenceName));
        }

        #endregion Public Methods

        #region IControllerCommand Members

        public byte CommandHeader { get; private set; }

        /// <summary>
        ///   Gets the byte[] for the command to send to controller.
        /// </summary>
        public byte[] CommandBuffer => _commandBuffer;

        /// <summary>
        ///   Gets the size of expected response from controller.
        /// </summary>
        public int ResponseBytesCount => _responseBytesCount;

        /// <summary>
        ///   Gets the size of the buffer to send to device.
        /// </summary>
        public int SendBytesCount => _sendBytesCount;

        /// <summary>
        ///   Gets the Version range of the command.
        /// </summary>
        public IVersionRange Version => _version;

        public void ComposeCommandBuffer(params object[] targets)
        {
            //'Initialize a new buffer' using the device SendBytesCOunt
            var buffer = new byte[_sendBytesCount];

            //Add the command header to the buffer at offset 0
            buffer[0] = CommandHeader;

            //For each passed in value, find the adapter to handle the property value
            //The property value should have one and only one match in the
            //PropIndexAdapterMatchers collecton
            foreach (var target in targets)
            {
                var targetType = target.GetType();

                // A target is matched by its exact runtime type. The first key found wins and no
                // match throws InvalidOperationException. The bytes must fit from the mapped index
                // within SendBytesCount.
                var cfg = _sendDictionary.Keys.First(p => p.BaseType == targetType);
                //Create a byte[] of the value
                var byteArray = cfg.ByteStreamFrom(target);

                //block copy the byte[] into the 'buffer' at the index defined by
                //the matching IArrayAdapter index
                Buffer.BlockCopy(byteArray, 0, buffer, _sendDictionary[cfg], byteArray.Length);
            }

            //Finally set the private members CommandBuffer property value
            //with the 'buffer' value
            _commandBuffer = buffer;
        }

        public T ComposeObject<T>(byte[] responseBytes)
        {
            _responseList.ForEach(x => x.Parse(responseBytes));

            T t;
            // A mapping whose result is itself a T becomes the returned object; otherwise T is
            // created through its parameterless constructor.
            if (_responseList.Select(x => x.ComposedObject).Select(o => o.GetType()).Contains(typeof(T)))
            {
                t = (T)_responseList.Select(x => x.ComposedObject).First(o => o.GetType() == typeof(T));
            }
            else
            {
                t = Activator.CreateInstance<T>();
            }

            var pis = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (var mappedProperty in _responseList)
            {
                PropertyInfo pi = FindPropInfo<T>(mappedProperty, pis);
                if (pi != null && pi.CanWrite)
                {
                    pi.SetValue(t, mappedProperty.ComposedObject, null);
                }
            }

            return t;
        }

        private static PropertyInfo FindPropInfo<T>(ControllerPropertyInfo mappedProperty, PropertyInfo[] classPis)
        {
            if (mappedProperty.PropertyInfo != null)
            {
                return mappedProperty.PropertyInfo;
            }

            // The type match is exact, so a base or nullable property type does not match.
            var matchingPis = classPis.Where(pi => mappedProperty.ComposedObject.GetType() == pi.PropertyType).ToArray();
            if (matchingPis.Length == 0)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(mappedProperty.PropertyName))
            {
                // GetProperties returns no guaranteed order, so give a propertyName when T has
                // several properties of this type.
                return matchingPis[0];
            }

            // The name comparison is case-sensitive; no match returns null and the value is
            // skipped.
            return matchingPis.FirstOrDefault(pi => pi.Name.Equals(mappedProperty.PropertyName));
        }

        #endregion IControllerCommand Members
    }
}
