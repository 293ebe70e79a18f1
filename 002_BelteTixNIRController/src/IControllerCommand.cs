/*
 * A protocol command that builds its outgoing buffer from target objects, then turns the response
 * bytes into a typed object.
 */
namespace BelteTix.NIR.Controller
{
	public interface IControllerCommand
	{
		byte[] CommandBuffer { get; }

		int ResponseBytesCount { get; }
		
		int SendBytesCount { get; }
		
		IVersionRange Version { get; }
		
		void ComposeCommandBuffer(params object[] targets);

		T ComposeObject<T>(byte[] responseBytes);
	}
}
