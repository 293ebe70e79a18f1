using BelteTix.NIR.Controller.Adapters;
using BelteTix.NIR.Controller.Helper;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Fluent setup configurator for booleans
    /// </summary>
    public class BooleanConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;
        /// <summary>
        /// The adapter is made per configurator, so each boolean keeps its own bit index.
        /// </summary>
        private readonly BooleanAdapter _boolAdapter = new BooleanAdapter();

        #endregion Private Fields

        #region Internal Constructors

        internal BooleanConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
            _propConfiguration.Adapter = _boolAdapter;
        }

        #endregion Internal Constructors

        #region Internal Methods

        /// <summary>
        /// Specify the bit index of the boolean within its byte.
        /// </summary>
        /// <param name="bitIndex"></param>
        /// <returns></returns>
        public BooleanConfigurator<T> Bit(int bitIndex)
        {
            _boolAdapter.BitIndex = bitIndex;
            return this;
        }
        #endregion Internal Methods
    }
}
