using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace BelteTix.NIR.ModuleConfig.Persistence
{
    /// <summary>
    /// Reads back objects that <see cref="XmlStoreWrite"/> wrote: a new object gets each property
    /// found in its element, in declaration order; properties without an element keep their
    /// defaults.
    /// </summary>
    public class XmlStoreRead
    {
        private readonly XmlElement _root;

        /// <exception cref="InvalidDataException">when the document has no root element</exception>
        public XmlStoreRead(XmlDocument xmlDocument)
        {
            _root = xmlDocument?.DocumentElement ?? throw new InvalidDataException("The XML document holds no stored data.");
        }

        /// <summary>
        /// Reads the element named after the type; properties named in excluded are not read.
        /// </summary>
        public T ReadFromXml<T>(params string[] excluded) where T : class => ReadFromXml<T>(excluded, null);

        /// <summary>
        /// Reads the element of the name given (or named after the type); null when there is none.
        /// </summary>
        public T ReadFromXml<T>(string[] excluded, string elementName) where T : class
        {
            var element = _root[elementName ?? typeof(T).Name];
            return element == null ? null : (T)Read(element, typeof(T), excluded);
        }

        private static object Read(XmlElement element, Type type, string[] excluded = null)
        {
            if (type.IsArray)
            {
                var items = element.ChildNodes.OfType<XmlElement>().ToList();
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (var i = 0; i < items.Count; i++)
                    array.SetValue(Read(items[i], type.GetElementType()), i);
                return array;
            }

            if (type.IsEnum)
                return Enum.Parse(type, element.InnerText);

            if (XmlStoreWrite.IsValue(type))
                return Convert.ChangeType(element.InnerText, type, CultureInfo.InvariantCulture);

            var value = Activator.CreateInstance(type);
            foreach (var property in XmlStoreWrite.StoredProperties(type, excluded))
            {
                var child = element[property.Name];
                if (child != null)
                    property.SetValue(value, Read(child, property.PropertyType));
            }
            return value;
        }
    }
}
