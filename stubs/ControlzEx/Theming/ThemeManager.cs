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

        /// <summary>
        /// Adds a theme; a theme with the same name already added is kept and returned instead.
        /// </summary>
        public Theme AddTheme(Theme theme)
        {
            var known = _themes.FirstOrDefault(t => t.Name == theme.Name);
            if (known != null) return known;
            _themes.Add(theme);
            return theme;
        }

        /// <summary>
        /// Applies the added theme with the given name (case-insensitive) to the application and
        /// raises ThemeChanged. Returns null, changing nothing, when no theme has that name. None
        /// of the added themes is high-contrast, so <paramref name="highContrast"/> selects nothing.
        /// </summary>
        public Theme ChangeTheme(Application app, string themeName, bool highContrast = false)
        {
            var newTheme = _themes.FirstOrDefault(t => string.Equals(t.Name, themeName, StringComparison.OrdinalIgnoreCase));
            if (newTheme == null || newTheme == _appliedTheme) return newTheme;

            var dictionaries = app.Resources.MergedDictionaries;
            if (_appliedTheme != null) dictionaries.Remove(_appliedTheme.LibraryTheme.Resources);
            dictionaries.Add(newTheme.LibraryTheme.Resources);
            _appliedTheme = newTheme;

            ThemeChanged?.Invoke(this, new ThemeChangedEventArgs(newTheme));
            return newTheme;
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
