// Stand-in for Prism.Core (Prism.Events), written from this project's callers.
namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
