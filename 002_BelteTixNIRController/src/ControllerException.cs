using System;

namespace BelteTix.NIR.Controller
{
    /// <summary>
    /// The controller could not be reached, did not answer in time, or refused a command.
    /// </summary>
    [Serializable]
    public class ControllerException : Exception
    {
        public ControllerException()
        {
        }

        public ControllerException(string message) : base(message)
        {
        }

        public ControllerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
