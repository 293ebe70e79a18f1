// Stand-in for Prism.Core (Prism), written from this project's callers.
using System;

namespace Prism
{
    /// <summary>Set by the region's active-aware behaviour when a view enters or leaves ActiveViews.</summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
