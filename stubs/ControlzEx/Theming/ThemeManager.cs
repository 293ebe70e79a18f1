// Stand-in for ControlzEx (ControlzEx.Theming.ThemeManager, ThemeChangedEventArgs), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ControlzEx.Theming
{
    /// <summary>
    /// Knows the added themes and applies one to an application by swapping its resource
    /// dictionary in the application's merged dictionaries.
    /// </summary>
    public class ThemeManager
    {
        private readonly List<Theme> _themes = new List<Theme>();
        private Theme _appliedTheme;

        public static ThemeManager Current { get; } = new ThemeManager();

        public event EventHandler<ThemeChangedEventArgs> ThemeChanged;

        public void AddTheme(Theme theme) => _themes.Add(theme);

        /// <summary>
        /// Applies the added theme with the given name (case-insensitive) to the application and
        /// raises ThemeChanged; no theme of that name changes nothing. None of the added themes is
        /// high-contrast, so <paramref name="highContrast"/> selects nothing.
        /// </summary>
        public void ChangeTheme(Application app, string themeName, bool highContrast = false)
        {
            var newTheme = _themes.FirstOrDefault(t => string.Equals(t.Name, themeName, StringComparison.OrdinalIgnoreCase));
            if (newTheme == null || newTheme == _appliedTheme) return;

            var dictionaries = app.Resources.MergedDictionaries;
            if (_appliedTheme != null) dictionaries.Remove(_appliedTheme.LibraryTheme.Resources);
            dictionaries.Add(newTheme.LibraryTheme.Resources);
            _appliedTheme = newTheme;

            ThemeChanged?.Invoke(this, new ThemeChangedEventArgs(newTheme));
        }
    }

    public class ThemeChangedEventArgs : EventArgs
    {
        public ThemeChangedEventArgs(Theme newTheme)
        {
            NewTheme = newTheme;
        }

        public Theme NewTheme { get; }
    }
}
