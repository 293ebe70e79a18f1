using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Enumerator configurator
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EnumConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        internal EnumConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            _propConfiguration.Adapter = new EnumAdapter(_propConfiguration);
        }

        #endregion Internal Constructors

        #region Internal Methods

        /// <summary>
        /// The enum might be contained of more than one byte.
        /// You can specify the byte size of the enum with this method.
        /// Default is 1.
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public EnumConfigurator<T> ByteCount(int size)
        {
            _propConfiguration.ElementByteSize = size;
            return this;
        }

        #endregion Internal Methods
    }
}
