using NLog;

namespace BelteTix.NIR.Controller
{
	/// <summary>
	/// Sends command sequences to a controller and returns the raw response.
	/// </summary>
	public interface IRabbitClient
	{
		/// <summary>
		/// The connection that this client describes and will use.
		/// </summary>
		Connection ControllerConnection { get; set; }

		/// <summary>
		/// Executes protocol commands.
		/// </summary>
		/// <param name="commands">Command sequence to execute.</param>
		/// <returns>The command response buffer as a byte array.</returns>
		byte[] ExecuteCommand(params IControllerCommand[] commands);

		/// <summary>
		/// Determines if the client can be used.
		/// </summary>
		/// <returns>True if the client is valid.</returns>
		bool IsValid();
	}
}
