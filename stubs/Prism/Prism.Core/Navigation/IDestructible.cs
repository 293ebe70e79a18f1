// Stand-in for Prism.Core (Prism.Navigation), written from this project's callers.
namespace Prism.Navigation
{
    public interface IDestructible
    {
        void Destroy();
    }
}
