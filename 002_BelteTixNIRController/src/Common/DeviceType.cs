namespace BelteTix.NIR.Controller.Common
{
	/// <summary>
	/// Contains enumerant descriptors for available device types.
	/// </summary>
	public enum DeviceType
	{
		/// <summary>
		/// A true NIR controller on the network via TCP/IP.
		/// </summary>
		Nir = 0,

		/// <summary>
		/// A simulated device.
		/// </summary>
		FakeNir = 1
	}
}
