// Stand-in for Prism.Wpf (Prism.Common), written from this project's callers.
using System;
using System.Windows;
using Prism.Mvvm;

namespace Prism.Common
{
    /// <summary>The DataContext is read and written by name, so these helpers need no PresentationFramework type.</summary>
    public static class MvvmHelpers
    {
        /// <summary>Runs the action on the view when it is a T, and on its DataContext when that is a T.</summary>
        public static void ViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
                action(viewAsT);

            if (GetDataContext(view) is T viewModel && !ReferenceEquals(viewModel, view))
                action(viewModel);
        }

        public static T GetImplementerFromViewOrViewModel<T>(object view) where T : class
            => view as T ?? GetDataContext(view) as T;

        /// <summary>Gives a view without a DataContext its view model by name, unless it turned auto-wiring off.</summary>
        public static void AutowireViewModel(object viewOrViewModel)
        {
            if (GetDataContext(viewOrViewModel) == null
                && !(viewOrViewModel is DependencyObject d && ViewModelLocator.GetAutoWireViewModel(d) == false))
                ViewModelLocator.Autowire(viewOrViewModel);
        }

        internal static object GetDataContext(object view) => view?.GetType().GetProperty("DataContext")?.GetValue(view);
    }
}
