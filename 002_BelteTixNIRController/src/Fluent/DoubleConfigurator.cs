using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Configuration of double type
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DoubleConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        internal DoubleConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            _propConfiguration.Adapter = new DoubleAdapter(_propConfiguration);
        }

        #endregion Internal Constructors
        #region Internal Methods

        /// <summary>
        /// Double conversion emulation
        /// </summary>
        /// <param name="scale">Scale</param>
        /// <returns></returns>
        public DoubleConfigurator<T> DivideBy(int scale)
        {
            _propConfiguration.Scale = scale;
            return this;
        }

        /// <summary>
        /// Update the byte size of the value.
        /// </summary>
        /// <param name="size">Number of bytes</param>
        /// <returns>This</returns>
        public DoubleConfigurator<T> ByteCount(int size)
        {
            _propConfiguration.ElementByteSize = size;
            return this;
        }
        #endregion Internal Methods
    }
}
