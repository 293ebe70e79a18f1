/*
 * Registers items under a name, with several items allowed per name. It finds the first registered
 * item whose version range covers a requested version. Items keep their registration order, so
 * where ranges overlap the earlier registration wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteTix.NIR.Controller
{
    public class ItemByVersionLocator<T> where T : class, IVersionRange
    {
        private readonly Dictionary<string, List<T>> _dictionary = new Dictionary<string, List<T>>();

        #region Public Methods

        public T FindItem(string name, double version)
        {
            // An unknown name throws ArgumentException. A known name with no covering range throws
            // NotSupportedException.
            if (!_dictionary.ContainsKey(name))
            {
                throw new ArgumentException(string.Format("The item {0} does not exist.", name), name);
            }

            var tInstance = _dictionary[name].FirstOrDefault(x => x.IsInRange(version));

            if (tInstance == null)
            {
                throw new NotSupportedException(string.Format("The item {0} is not valid for version v{1}.", name, version));
            }

            return tInstance;
        }

        public bool ContainsKey(string item)
        {
            return _dictionary.ContainsKey(item);
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Registers a value mapping for the given arguments.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="item"></param>
        public void RegisterItem(string name, T item)
        {
            // Nothing checks for duplicates, so the same item or overlapping ranges can be added
            // under one name more than once.
            if (!_dictionary.ContainsKey(name))
            {
                _dictionary.Add(name, new List<T>());
            }

            _dictionary[name].Add(item);
        }

        #endregion Protected Methods
    }
}
