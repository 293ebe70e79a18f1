using BelteTix.NIR.Controller.Adapters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;

namespace BelteTix.NIR.Controller.Helper
{
    /// <summary>
    /// Holds the byte stream configuration of a single property,
    /// such as its source index, element size and iteration count.
    /// </summary>
    public class PropertyConfiguration<T> : IPropertyConfiguration
    {
        #region Private Fields
        private int _byteSize;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Reflected information of the configured property.
        /// </summary>
        public PropertyInfo PropertyInfo { get; }

        /// <summary>
        /// Class configuration
        /// </summary>
        public IClassConfiguration ClassConfiguration { get; set; }

        /// <summary>
        /// Base constructor of PropertyConfiguration.
        /// </summary>
        /// <param name="propertyExpression">The expression or property</param>
        public PropertyConfiguration(Expression<Func<T, object>> propertyExpression)
        {
            // Accepts x => x.Prop directly or wrapped in a Convert node, which appears when a
            // value-type property is boxed to object.
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(nameof(propertyExpression));
            }

            MemberExpression memberExpression;
            switch (propertyExpression.Body.NodeType)
            {
                case ExpressionType.Convert:
                    memberExpression = ((UnaryExpression)propertyExpression.Body).Operand as MemberExpression;
                    break;
                case ExpressionType.MemberAccess:
                    memberExpression = propertyExpression.Body as MemberExpression;
                    break;
                default:
                    memberExpression = null;
                    break;
            }

            if (memberExpression == null)
            {
                throw new InvalidOperationException("Cannot obtain member expression from property expression");
            }

            PropertyInfo = memberExpression.Member as PropertyInfo;
            if (PropertyInfo == null)
            {
                throw new InvalidOperationException("Cannot obtain property information");
            }


            // The element type is kept so that adapters can handle each item of the array on its
            // own.
            if (PropertyInfo.PropertyType.IsArray)
            {
                // it is an array, get the array element type
                ArrayElementType = PropertyInfo.PropertyType.GetElementType();
            }

            // ArrayLength defaults to 1 so scalars take one copy in the write loop; SourceIndex -1
            // marks an index that has not been set; mask 0xff keeps every bit.
            ArrayLength = 1;
            SourceIndex = -1;
            ByteMask = 0xff;
        }

        #endregion Public Properties

        #region Internal Properties

        /// <summary>
        /// The name of the property
        /// </summary>
        public string PropertyName => PropertyInfo.Name;

        /// <summary>
        /// Property type of command byte.
        /// </summary>
        public Type Type => PropertyInfo.PropertyType;

        /// <summary>
        /// Index used to lookup offset in source byte array.
        /// </summary>
        public int SourceIndex { get; set; }

        /// <summary>
        /// Byte mask used to mask out a byte
        /// </summary>
        public byte ByteMask { get; set; }

        /// <summary>
        /// Scale used for calculating real values.
        /// </summary>
        public int Scale { get; set; }

        /// <summary>
        /// Array will contain all bytes, this number indicates the number of empty bytes to be skipped
        /// for each reading in the byte source array when parsing.
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// If the type is set to an an array this value 
        /// holds the array slot at which the first element parsed from the byte source array is placed.
        /// For example an array could keep its first slots empty, and those slots are not written.
        /// </summary>
        public int ArrayStartIndex { get; set; }

        /// <summary>
        /// If the type is set to an an array this value 
        /// holds the iteration count for the array.
        /// </summary>
        public int ElementCount { get; set; }

        /// <summary>
        /// Amount subtracted from an integer value before it is written to the byte stream.
        /// </summary>
        public int Subtract { get; set; }

        /// <summary>
        /// If the property is an array this array type holds that type.
        /// </summary>
        public Type ArrayElementType { get; set; }

        #endregion Internal Properties

        #region Internal Methods

        /// <summary>
        /// Sets the value of the property from propertyInfo
        /// </summary>
        /// <param name="value">A value to be set to the property</param>
        /// <param name="targetObject">The object to contain the property</param>
        public void SetValue(object targetObject, object value)
        {
            // A property from a nested class is located by walking down from the root object to
            // the instance that owns it.
            if (!PropertyInfo.ReflectedType.IsInstanceOfType(targetObject))
            {
                // the property info is not on the root object in memory so
                // search for its host object.
                targetObject = FindChildObj(targetObject, PropertyInfo.ReflectedType);
            }

            // A property without a setter is written through a backing field named underscore plus
            // the property name, matched ignoring case; without one an ArgumentException is
            // thrown.
            if (!PropertyInfo.CanWrite)
            {
                // this oject is only internally writeable.
                var internalVar = targetObject.GetType().GetField($"_{PropertyName}",
                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                if (internalVar == null)
                    throw new ArgumentException($"unable to set value: {value}");
                internalVar.SetValue(targetObject, value);
                return;
            }
            PropertyInfo.SetValue(targetObject, value, null);
        }

        /// <summary>
        /// Gets the value for the property from the propertyInfo
        /// </summary>
        /// <param name="targetObject">Targeted object</param>
        /// <returns>The value in object form. This needs to be cast to match the ClassConfigurations Type architecture.</returns>
        public object GetValue(object targetObject)
        {
            // A property from a nested class is read from its host object, found as SetValue does.
            if (!PropertyInfo.ReflectedType.IsInstanceOfType(targetObject))
            {
                targetObject = FindChildObj(targetObject, PropertyInfo.ReflectedType);
            }

            var obj = PropertyInfo.GetValue(targetObject, null);

            // The subtraction only applies to int values and only when positive; for example a
            // value 12 with Subtract 2 is written as 10.
            if (Subtract > 0 && obj is int)
            {
                obj = (int)obj - Subtract;
            }

            // The mask clears unwanted bits; a mask of 0x0f turns 0xA7 into 0x07. The result is an
            // int, not a byte.
            if (obj is byte)
            {
                // mask the value for the the byte value
                obj = (byte)obj & ByteMask;
            }

            return obj;
        }

        #endregion Internal Methods

        #region Public Properties

        /// <summary>
        /// Represented property byte size.
        /// </summary>
        public int ElementByteSize
        {
            // Without an explicit size, the size follows the property type: 8 for long or ulong, 4
            // for int or IPAddress, 2 for short, otherwise 1.
            get
            {
                if (_byteSize <= 0)
                {
                    if (Type == typeof(long) || Type == typeof(ulong))
                    {
                        return sizeof(int) * 2;
                    }
                    if (Type == typeof(int) || Type == typeof(IPAddress))
                    {
                        return sizeof(int);
                    }
                    if (Type == typeof(short))
                    {
                        return sizeof(short);
                    }
                    return 1;
                }
                return _byteSize;
            }
            set => _byteSize = value;
        }

        /// <summary>
        /// Length of the array that needs to be parsed.
        /// </summary>
        public int ArrayLength { get; set; }

        /// <summary>
        /// Adapter responsible for each property.
        /// </summary>
        public AdapterBase Adapter { get; set; }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Climbs from matchType up to the root through properties of matching type, then reads
        /// those properties downward; the first property of a type wins, and First throws if none
        /// exists.
        /// </summary>
        private object FindChildObj(object o, Type matchType)
        {
            var findType = matchType;
            PropertyInfo match;
            var pis = GetAllPropertyInfos(o.GetType());
            var stack = new List<PropertyInfo>();
            do
            {
                match = pis.First(x => x.PropertyType == findType);
                stack.Add(match);
                findType = match.ReflectedType;
            }
            while (match.ReflectedType != o.GetType());

            stack.Reverse();
            var val = o;
            foreach (var pi in stack)
            {
                val = pi.GetValue(val, null);
            }
            return val;
        }

        private PropertyInfo[] GetAllPropertyInfos(Type type)
        {
            var list = new List<PropertyInfo>();
            AddPropertiesToList(list, type);
            return list.ToArray();
        }

        /// <summary>
        /// Recurses into class-typed properties other than arrays and strings; a type that refers
        /// back to itself would recurse without end.
        /// </summary>
        private void AddPropertiesToList(List<PropertyInfo> piList, Type type)
        {
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                piList.Add(property);
                if (property.PropertyType.IsClass && !property.PropertyType.IsArray && property.PropertyType != typeof(string))
                {
                    AddPropertiesToList(piList, property.PropertyType);
                }
            }
        }

        #endregion Private Methods
    }
}
