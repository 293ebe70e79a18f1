// Stand-in for Prism.Wpf (Prism.Mvvm), written from this project's callers.
using System.Windows;
using Prism.Ioc;

namespace Prism.Mvvm
{
    /// <summary>
    /// AutoWireViewModel="True" sets the view's DataContext to its view model, found by name in the
    /// view's assembly (Views.X -> ViewModels.XViewModel) and resolved from the container.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, OnAutoWireViewModelChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool?)e.NewValue == true)
                Autowire(d);
        }

        internal static void Autowire(object view)
        {
            var viewType = view.GetType();
            var viewModelType = viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (viewModelType != null)
                viewType.GetProperty("DataContext")?.SetValue(view, ContainerLocator.Container.Resolve(viewModelType));
        }
    }
}
