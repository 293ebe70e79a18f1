/*
 * A version interval with Min and Max bounds and a membership test.
 */
namespace BelteTix.NIR.Controller
{
	public interface IVersionRange
	{
		bool IsInRange(double version);

		double Min { get; }

		double Max { get; }
	}
}
