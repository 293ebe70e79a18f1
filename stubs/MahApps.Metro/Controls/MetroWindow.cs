// Stand-in for MahApps.Metro (MahApps.Metro.Controls.MetroWindow), written from this project's callers.
using System.Windows;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The application window: a plain WPF window.
    /// </summary>
    public class MetroWindow : Window
    {
    }
}
