namespace BelteTix.NIR.Controller
{
	/// <summary>
	/// Creates a concrete device implementation based on the mode the application is configured to run in.
	/// </summary>
	public interface IControllerProviderFactory
	{
		/// <summary>
		/// Obtains a concrete implementation of <see cref="INirControllerContext"/> based on the application configuration mode.
		/// </summary>
		/// <typeparam name="T">The <see cref="INirControllerContext"/> implementation type.</typeparam>
		/// <param name="connection">The realized connection state object which may be used to connect to an NIR device.</param>
		/// <returns>A functional device context implementation.</returns>
		T GetControllerContext<T>(Connection connection) where T : INirControllerContext;
	}
}
