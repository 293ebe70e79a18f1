using System;
using System.Collections.Generic;
using BelteTix.NIR.Controller.Fluent;
using BelteTix.NIR.Controller.Properties;

namespace BelteTix.NIR.Controller.Helper
{
    /// <summary>
    /// Class configuration.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ClassConfiguration<T> : ClassConfigurationAbstract, IClassConfiguration<T>, IClassConfiguration
    {
        #region Public Constructors
        /// <summary>
        /// Order of this list is the order properties are read and written, which matters when
        /// boolean flags share a byte.
        /// </summary>
        public List<IPropertyConfiguration> PropertyConfigurationsList { get; private set; }

        public IClassMapLocator ClassMapLocator { get; set; }

        /// <summary>
        /// Class configuration list. This class will also ordinal property types like a command byte at an index.
        /// A class inside a class will have a configuration object inside a configuration object.
        /// </summary>
        /// <param name="classByteSize"></param>
        public ClassConfiguration(int classByteSize)
        {
            // The composed byte stream always has this length, whatever the configured properties
            // cover.
            ByteSize = classByteSize;
            PropertyConfigurationsList = new List<IPropertyConfiguration>();
        }
        #endregion Public Constructors

        /// <summary>
        /// Begins the configuration of a Class to be parsed from a byte stream.
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <returns></returns>
        public ByteStreamIndexConfigurator<T> FluentlyConfigure(System.Linq.Expressions.Expression<Func<T, object>> propertyExpression)
        {
            // Each call registers one property, so configuring the same property twice adds it
            // twice and it is parsed and written twice.
            var pc = new PropertyConfiguration<T>(propertyExpression)
            {
                ClassConfiguration = this
            };
            PropertyConfigurationsList.Add(pc);
            return new ByteStreamIndexConfigurator<T>(pc);
        }

        #region Public Methods

        /// <summary>
        /// Parses the Object defined in the configuration from the supplied byte array.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        object IClassConfiguration.ObjectFrom(byte[] bytes)
        {
            return ObjectFrom(bytes);
        }

        /// <summary>
        /// Parses the Object defined in the configuration from the supplied byte array.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns>Parsed object</returns>
        public T ObjectFrom(byte[] bytes)
        {
            var propName = string.Empty;
            try
            {
                // A DateTime target has no properties to map; its five leading bytes are parsed
                // directly.
                if (typeof(T) == typeof(DateTime))
                {
                    // we seem to be in a date configuration
                    var date = (T)(object)bytes.ParseDate5Bytes(0);
                    if (Log.IsTraceEnabled) Log.Trace("Set date value to '{0}'.", date);
                    return date;
                }

                // T needs a public parameterless constructor for this to work.
                var t = Activator.CreateInstance<T>();

                foreach (var pc in PropertyConfigurationsList)
                {
                    propName = pc.PropertyName;
                    // Each property reads ElementByteSize * ElementCount bytes starting at
                    // SourceIndex; a range outside the buffer throws ArgumentException and is
                    // reported through the argument-mismatch branch.
                    var value = pc.Adapter.ObjectFrom(new ArraySegment<byte>(bytes, pc.SourceIndex, pc.ElementByteSize * pc.ElementCount));
                    // A null from the adapter leaves the property at its default value.
                    if (value != null)
                    {
                        pc.SetValue(t, value);
                        if (Log.IsTraceEnabled) Log.Trace("Set '{0}' to '{1}'.", propName, value);
                    }
                }
                return t;
            }
            catch (ControllerException)
            {
                // no need for refinement, rethrow.
                throw;
            }
            catch (ArgumentException ae)
            {
                var msg = string.Format(Resources.Controller_ArgMismatch, propName, ByteSize, bytes.Length);
                if (Log.IsErrorEnabled) Log.Error(msg, ae);
                throw new ProviderException(msg, ae);
            }
            catch (Exception e)
            {
                // The whole input is logged as Base64 so the failing message can be reproduced.
                var bytestream = Convert.ToBase64String(bytes);
                var msg = string.Format(Resources.Controller_GeneralParseErr, bytestream);
                if (Log.IsErrorEnabled) Log.Error(e, msg);
                throw new ProviderException(msg, e);
            }
        }

        /// <summary>
        /// Parses the supplied message into a byte array.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public byte[] ByteStreamFrom(T target)
        {
            return ByteStreamFrom(target as object);
        }

        /// <summary>
        /// Parses the supplied message into a byte array.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public byte[] ByteStreamFrom(object target)
        {
            // Bytes not covered by any property stay zero.
            var result = new byte[ByteSize];
            foreach (var pc in PropertyConfigurationsList)
            {
                try
                {
                    var obj = pc.GetValue(target);

                    if (Log.IsTraceEnabled) Log.Trace("Parsing to byte stream property: {0} to '{1}'.", pc.PropertyName, obj ?? "null");
                    var value = pc.Adapter.ByteStreamFrom(obj);
                    // Booleans are ORed in rather than copied so that flags written earlier into
                    // the same byte survive.
                    if (pc.Type == typeof(bool))
                    {
                        // boolean values are bit flags; several of them share the byte at the source index.
                        result[pc.SourceIndex] |= value[0];
                        continue;
                    }

                    // Array element i lands at SourceIndex + i * (ElementByteSize + Skip); for
                    // example size 2, skip 1 puts element 2 at SourceIndex + 6. Elements are
                    // taken from ArrayStartIndex on, where reading puts the first one.
                    for (var i = 0; i + pc.ArrayStartIndex < pc.ArrayLength; i++)
                    {
                        Buffer.BlockCopy(value, (i + pc.ArrayStartIndex) * pc.ElementByteSize, result, i * (pc.ElementByteSize + pc.Skip) + pc.SourceIndex, pc.ElementByteSize);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is wrapped with the target type and property name so the faulty
                    // mapping can be found.
                    var msg = string.Format(Resources.Controller_GeneralComposeCommand, target.GetType(), pc.PropertyName);
                    var e = new ProviderException(msg, ex);
                    if (Log.IsErrorEnabled) Log.Error(msg, e);
                    throw e;
                }
            }
            return result;
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Refer to byte builder type of ClassConfiguration.
        /// </summary>
        public Type BaseType => typeof(T);

        /// <summary>
        /// The size defined for this byte builder.
        /// </summary>
        public int ByteSize { get; set; }

        #endregion Public Properties
    }
}
