using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace BelteTix.NIR.Controller
{
    /// <summary>
    /// The mappings added with AddMapping serve both for writing arguments into the send buffer and
    /// for parsing the reply into objects.
    /// </summary>
    public class ControllerCommandGeneric<T> : IControllerCommand
        where T : class
    {
        #region Private fields

        private byte[] _commandBuffer;
        private readonly int _responseBytesCount;
        private readonly VersionRange _version;

        private readonly IClassMapLocator _classMapLocator;
        private readonly int _sendBytesCount;
        private readonly byte _commandHeader;

        private readonly List<ControllerPropertyInfo> _controllerPiList = new List<ControllerPropertyInfo>();

        #endregion Private fields

        #region Constructors

        /// <summary>
        /// Uses the range 0 to 99.99, both ends inclusive.
        /// </summary>
        public ControllerCommandGeneric(byte commandHeader, int sendBytesCount, int responseBytesCount, IClassMapLocator classMapLocator)
            : this(commandHeader, sendBytesCount, responseBytesCount, classMapLocator, new VersionRange(0d, 99.99))
        {
        }

        public ControllerCommandGeneric(byte commandHeader, int sendBytesCount, int responseBytesCount, IClassMapLocator classMapLocator, VersionRange version)
        {
            _commandHeader = commandHeader;
            _responseBytesCount = responseBytesCount;
            _version = version;
            _classMapLocator = classMapLocator;
            _sendBytesCount = sendBytesCount;
            // Gives a buffer of sendBytesCount zeros with the header at index 0, so CommandBuffer
            // is usable before any arguments are set. sendBytesCount must be at least 1.
            ComposeCommandBuffer();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// startIndex is the byte offset of this mapping in both the send buffer and the response.
        /// </summary>
        public void AddMapping(Expression<Func<T, object>> propertyExpression, int startIndex)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            PropertyInfo pi = null;
            Type type = null;
            // Only a property access (x => x.Prop) or the parameter itself (x => x) is recognised.
            // Any other body, such as the Convert node around a value-type property boxed to
            // object, leaves type and pi null.
            switch (propertyExpression.Body.NodeType)
            {
                case ExpressionType.MemberAccess:

                    var memberExpression = propertyExpression.Body as MemberExpression;

                    if (memberExpression == null)
                    {
                        throw new InvalidOperationException("Cannot obtain member expression from property expression");
                    }

                    pi = memberExpression.Member as PropertyInfo;
                    if (pi == null)
                    {
                        throw new InvalidOperationException("Cannot obtain propertyinformation");
                    }

                    type = pi.PropertyType;
                    break;

                case ExpressionType.Parameter:
                    var parameterExpression = propertyExpression.Body as ParameterExpression;
                    if (parameterExpression == null)
                    {
                        throw new InvalidOperationException("Cannot obtain parameterExpression");
                    }

                    // Maps the whole T; with pi null, ComposeObject may return this parsed object
                    // itself as the result.
                    type = parameterExpression.Type;
                    break;
            }

            // The mapping is chosen for the lower bound of the command's version range.
            var classConfiguration = _classMapLocator.GetMappingOfType(type, Version.Min);
            _controllerPiList.Add(new ControllerPropertyInfo(classConfiguration, startIndex, pi, pi?.Name));
        }

        #endregion Public Methods

        #region IControllerCommand Members

        /// <summary>
        /// Gets the byte[] for the command to send to controller.
        /// </summary>
        public byte[] CommandBuffer => _commandBuffer;

        /// <summary>
        /// Gets the size of expected response from controller.
        /// </summary>
        public int ResponseBytesCount => _responseBytesCount;

        /// <summary>
        /// Gets the size of the buffer to send to device.
        /// </summary>
        public int SendBytesCount => _sendBytesCount;

        /// <summary>
        /// Gets the Version range of the command.
        /// </summary>
        public IVersionRange Version => _version;

        public void ComposeCommandBuffer(params object[] targets)
        {
            // 'Initialize a new buffer' using the device SendBytesCOunt
            var buffer = new byte[_sendBytesCount];

            // Add the command header to the buffer at offset 0
            buffer[0] = _commandHeader;

            // For each passed in value, find the adapter to handle the property value
            // The property value should have one and only one match in the
            // PropIndexAdapterMatchers collecton
            var usedMappings = new List<ControllerPropertyInfo>();
            foreach (var target in targets)
            {
                var targetType = target.GetType();

                // A target is matched by its exact runtime type. The first mapping with that
                // BaseType not yet taken by an earlier target wins, so targets of one type fill
                // their mappings in order; no match throws InvalidOperationException, and a null
                // target throws NullReferenceException. The bytes must fit from StartIndex within
                // SendBytesCount, or BlockCopy throws ArgumentException.
                var mapping = _controllerPiList
                                            .Except(usedMappings)
                                            .First(p => p.ClassConfiguration.BaseType == targetType);
                usedMappings.Add(mapping);
                // Create a byte[] of the value
                var byteArray = mapping.ClassConfiguration.ByteStreamFrom(target);

                // block copy the byte[] into the 'buffer' at the index defined by
                // the matching IArrayAdapter index
                Buffer.BlockCopy(byteArray, 0,
                    buffer,
                    mapping.StartIndex,
                    byteArray.Length);
            }

            // Finally set the private members CommandBuffer property value
            // with the 'buffer' value
            _commandBuffer = buffer;
        }

        public T0 ComposeObject<T0>(byte[] responseBytes)
        {
            // Each result is stored on its mapping, so every call overwrites the objects from the
            // previous reply.
            _controllerPiList.ForEach(x => x.Parse(responseBytes));

            T0 t;
            // If a mapping produced a T0 itself, that object becomes the result and the other
            // mappings are set onto it. Otherwise T0 needs a public parameterless constructor.
            if (_controllerPiList.Select(x => x.ComposedObject).Select(o => o.GetType()).Contains(typeof(T0)))
            {
                t = (T0)_controllerPiList
                    .Select(x => x.ComposedObject)
                    .First(o => o.GetType() == typeof(T0));
            }
            else t = Activator.CreateInstance<T0>();

            PropertyInfo[] pis = typeof(T0).GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (var mappedProperty in _controllerPiList)
            {
                // Without an explicit property, the first public property whose type equals the
                // value's exact runtime type is used; values with no writable match are dropped.
                var pi = mappedProperty.PropertyInfo ??
                         pis.FirstOrDefault(p => mappedProperty.ComposedObject.GetType() == p.PropertyType);
                if (pi != null && pi.CanWrite)
                {
                    pi.SetValue(t, mappedProperty.ComposedObject, null);
                }
            }

            return t;
        }

        #endregion IControllerCommand Members
    }
}
