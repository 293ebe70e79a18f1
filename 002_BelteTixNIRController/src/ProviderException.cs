using System;

namespace BelteTix.NIR.Controller
{
    /// <summary>
    /// A command buffer could not be composed, or a controller reply could not be parsed.
    /// </summary>
    [Serializable]
    public class ProviderException : Exception
    {
        public ProviderException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
