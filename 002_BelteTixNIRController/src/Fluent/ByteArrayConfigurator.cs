using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;
using System.Linq.Expressions;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Byte Array configurator
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ByteArrayConfigurator<T> : BaseConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields

        #region Internal Constructors

        internal ByteArrayConfigurator(PropertyConfiguration<T> propConfiguration)
            : base(propConfiguration)
        {
            _propConfiguration = propConfiguration;
            // A byte array always has one byte per element, whatever was set before.
            _propConfiguration.ElementByteSize = 1; //since this is a ByteArray type
            _propConfiguration.Adapter = new ByteArrayAdapter(propConfiguration);
        }

        #endregion Internal Constructors
        #region Internal Methods

        /// <summary>
        /// Skip adds a number of bytes to continuesly skip when traversing
        /// the arrays byte index iterations.
        /// </summary>
        public void SkipItem(int value)
        {
            _propConfiguration.Skip = value;
        }

        #endregion Internal Methods
    }
}
