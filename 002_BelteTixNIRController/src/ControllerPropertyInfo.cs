/*
 * Binds a class configuration to a start offset in a response, along with an optional target
 * property or property name. It keeps the object parsed from that slice of the response in
 * ComposedObject.
 */
using System;
using System.Reflection;

namespace BelteTix.NIR.Controller
{
    public class ControllerPropertyInfo
    {
        public ControllerPropertyInfo(IClassConfiguration classConfiguration, int startIndex, PropertyInfo pi, string propertyName)
        {
            PropertyName = propertyName;
            ClassConfiguration = classConfiguration ?? throw new ArgumentNullException("classConfiguration");
            StartIndex = startIndex;
            PropertyInfo = pi;
        }

        public string PropertyName { get; }

        public IClassConfiguration ClassConfiguration { get; private set; }

        public int StartIndex { get; private set; }

        public PropertyInfo PropertyInfo { get; private set; }

        public object ComposedObject { get; private set; }

        public void Parse(byte[] responseBytes)
        {
            // Exactly ByteSize bytes are copied from StartIndex, so responseBytes must hold at
            // least StartIndex + ByteSize bytes or BlockCopy throws ArgumentException. Each call
            // replaces ComposedObject.
            var buffer = new byte[ClassConfiguration.ByteSize];
            Buffer.BlockCopy(responseBytes, StartIndex, buffer, 0, ClassConfiguration.ByteSize);
            ComposedObject = ClassConfiguration.ObjectFrom(buffer);
        }
    }
}
