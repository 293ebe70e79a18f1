using System.Collections.Generic;

namespace BelteTix.FlyoutManager.Models
{
    /// <summary>
    /// Values handed to a flyout when it opens, by name. Reading a name that was not added throws.
    /// </summary>
    public class FlyoutParameters
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public void AddParameter(string key, object value) => _parameters[key] = value;

        public object this[string key] => _parameters[key];
    }
}
