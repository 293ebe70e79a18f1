using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace BelteTix.NIR.ModuleConfig.Persistence
{
    /// <summary>
    /// Writes objects into one XML document, each as an element under the root named after its
    /// type or the name given. Every public property that has a setter (private ones too) becomes a
    /// child element: values as invariant text, arrays as Item elements, other objects as nested
    /// elements; null values are left out.
    /// </summary>
    public class XmlStoreWrite
    {
        public XmlStoreWrite()
        {
            XmlDataDocument = new XmlDocument();
            XmlDataDocument.AppendChild(XmlDataDocument.CreateElement("Settings"));
        }

        public XmlDocument XmlDataDocument { get; }

        /// <summary>
        /// Appends the object's element; properties named in excluded are not written.
        /// </summary>
        public void WriteToXml<T>(T data, string[] excluded = null, string elementName = null)
        {
            Write(Append(XmlDataDocument.DocumentElement, elementName ?? typeof(T).Name), data, excluded);
        }

        private void Write(XmlElement element, object value, string[] excluded = null)
        {
            if (value is Array array)
            {
                foreach (var item in array)
                    Write(Append(element, "Item"), item);
            }
            else if (value != null && IsValue(value.GetType()))
            {
                // "R" keeps every digit of a double, so it reads back as the same value.
                element.InnerText = value is IFormattable formattable
                    ? formattable.ToString(value is double || value is float ? "R" : null, CultureInfo.InvariantCulture)
                    : value.ToString();
            }
            else if (value != null)
            {
                foreach (var property in StoredProperties(value.GetType(), excluded))
                {
                    var propertyValue = property.GetValue(value);
                    if (propertyValue != null)
                        Write(Append(element, property.Name), propertyValue);
                }
            }
        }

        private XmlElement Append(XmlElement parent, string name) => (XmlElement)parent.AppendChild(XmlDataDocument.CreateElement(name));

        internal static bool IsValue(Type type) => type.IsPrimitive || type.IsEnum || type == typeof(string);

        internal static IEnumerable<PropertyInfo> StoredProperties(Type type, string[] excluded) => type
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0 && !(excluded ?? Array.Empty<string>()).Contains(p.Name));
    }
}
