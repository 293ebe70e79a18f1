// Stand-in for MahApps.Metro (MahApps.Metro.Controls.Dialogs.DialogParticipation), written from this project's callers.
using System.Collections.Generic;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Associates a context (a view model) with the view that hosts its dialogs; setting null
    /// removes the association.
    /// </summary>
    public static class DialogParticipation
    {
        private static readonly Dictionary<object, DependencyObject> Hosts = new Dictionary<object, DependencyObject>();

        public static readonly DependencyProperty RegisterProperty = DependencyProperty.RegisterAttached(
            "Register", typeof(object), typeof(DialogParticipation), new PropertyMetadata(null, OnRegisterChanged));

        public static void SetRegister(DependencyObject element, object context) => element.SetValue(RegisterProperty, context);

        public static object GetRegister(DependencyObject element) => element.GetValue(RegisterProperty);

        internal static DependencyObject GetHost(object context)
        {
            lock (Hosts) return context != null && Hosts.TryGetValue(context, out var host) ? host : null;
        }

        private static void OnRegisterChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            lock (Hosts)
            {
                if (e.OldValue != null && GetHost(e.OldValue) == element) Hosts.Remove(e.OldValue);
                if (e.NewValue != null) Hosts[e.NewValue] = element;
            }
        }
    }
}
