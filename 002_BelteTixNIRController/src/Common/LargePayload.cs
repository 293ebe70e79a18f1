/*
 * Empty type that the large-payload read command deserializes its reply into.
 */
namespace BelteTix.NIR.Controller.Common
{
    public class LargePayload
    {
    }
}
