/*
 * Empty abstract base for controller contexts, holding no state or members.
 */
namespace BelteTix.NIR.Controller.ContextTargets
{
    public abstract class ControllerContextAbstract
    {
        protected ControllerContextAbstract()
        {
            
        }
    }
}
