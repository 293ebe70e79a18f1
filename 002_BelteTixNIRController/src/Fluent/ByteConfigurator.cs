using System;
using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;
using System.Linq.Expressions;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Byte configurator
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ByteConfigurator<T> : BaseConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        internal ByteConfigurator(PropertyConfiguration<T> propConfiguration)
            : base(propConfiguration)
        {
            _propConfiguration = propConfiguration;
            // Forces one byte per element.
            _propConfiguration.ElementByteSize = 1; //since this is a byte type
            _propConfiguration.Adapter = new ByteAdapter(propConfiguration);
        }

        #endregion Internal Constructors
        #region Internal Methods

        /// <summary>
        /// Skip adds a number of bytes to continuesly skip when traversing
        /// the arrays byte index iterations.
        /// </summary>
        /// <returns></returns>
        public ByteConfigurator<T> SkipItem(int value)
        {
            _propConfiguration.Skip = value;
            return this;
        }

        /// <summary>
        /// Each element of the byte array will potentially have
        /// to be subtracted with the supplied amount.
        /// </summary>
        /// <param name="value">Value to subtract</param>
        /// <returns></returns>
        public ByteConfigurator<T> Subtract(int value)
        {
            _propConfiguration.Subtract = value;
            return this;
        }

        /// <summary>
        /// Applied to byte values when they are written to the stream.
        /// </summary>
        public ByteConfigurator<T> Mask(byte mask)
        {
            _propConfiguration.ByteMask = mask;
            return this;
        }
        #endregion Internal Methods
    }
}
