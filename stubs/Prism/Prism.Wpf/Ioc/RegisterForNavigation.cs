// Stand-in for Prism.Wpf (Prism.Ioc), written from this project's callers.
namespace Prism.Ioc
{
    public static class NavigationRegistrationExtensions
    {
        /// <summary>Registers the view for region navigation under the name, by default its type name.</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null)
            => containerRegistry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
    }
}
