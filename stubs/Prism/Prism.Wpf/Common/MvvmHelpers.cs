// Stand-in for Prism.Wpf (Prism.Common), written from this project's callers.
using System;

namespace Prism.Common
{
    public static class MvvmHelpers
    {
        /// <summary>Runs the action on the view when it is a T, and on its DataContext when that is
        /// a T. The DataContext is read by name, so this class needs no WPF type.</summary>
        public static void ViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
                action(viewAsT);

            if (view?.GetType().GetProperty("DataContext")?.GetValue(view) is T viewModel && !ReferenceEquals(viewModel, view))
                action(viewModel);
        }

        public static T GetImplementerFromViewOrViewModel<T>(object view) where T : class
        {
            if (view is T viewAsT)
                return viewAsT;
            return view?.GetType().GetProperty("DataContext")?.GetValue(view) as T;
        }
    }
}
