using System;

namespace BelteTix.NIR.Controller.Adapters
{
    /// <summary>
    /// Parses a range of frame bytes into a user-defined data type.
    /// </summary>
    /// <remarks>
    /// This class is abstract. It will be derived to construct specific message adapter
    /// types.
    /// </remarks>
    public abstract class AdapterBase
    {
        #region Properties
        protected static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Converts between the bytes of one frame field and its typed value; each subclass handles
        /// one kind of field.
        /// </summary>
        public abstract object ObjectFrom(ArraySegment<byte> arraySegment);

        public abstract byte[] ByteStreamFrom(object targetObject);

        #endregion Public Methods
    }
}
