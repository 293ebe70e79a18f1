/*
 * First step of each property's fluent setup: ClassConfiguration.FluentlyConfigure builds it, and
 * AtIndex records the byte offset and moves on to choosing the value type.
 */
using BelteTix.NIR.Controller.Helper;
using System;

namespace BelteTix.NIR.Controller.Fluent
{
    /// <summary>
    /// Configurator initiator
    /// </summary>
    public class ByteStreamIndexConfigurator<T>
    {
        #region Private Fields

        private readonly PropertyConfiguration<T> _propConfiguration;

        #endregion Private Fields
        #region Public Constructors

        public ByteStreamIndexConfigurator(PropertyConfiguration<T> propConfiguration)
        {
            _propConfiguration = propConfiguration;
        }

        #endregion Public Constructors
        #region Internal Methods

        /// <summary>
        /// The predefined index of the property
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>ByteStreamConfigurator</returns>
        public ByteStreamConfigurator<T> AtIndex(int index)
        {
            // SourceIndex starts at -1. It is the ArraySegment offset when reading and the write
            // offset when composing, so a property left at -1 makes reading fail.
            _propConfiguration.SourceIndex = index;
            return new ByteStreamConfigurator<T>(_propConfiguration);
        }

        #endregion Internal Methods
    }
}
