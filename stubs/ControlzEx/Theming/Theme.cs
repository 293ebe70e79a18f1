// Stand-in for ControlzEx (ControlzEx.Theming: Theme, LibraryTheme, LibraryThemeProvider), written from this project's callers.
using System;
using System.IO;
using System.Windows;

namespace ControlzEx.Theming
{
    /// <summary>
    /// A theme the application can switch to, named like its library theme.
    /// </summary>
    public class Theme
    {
        public Theme(LibraryTheme libraryTheme)
        {
            LibraryTheme = libraryTheme;
        }

        internal LibraryTheme LibraryTheme { get; }

        public string Name => LibraryTheme.Name;
    }

    /// <summary>
    /// A theme's resource dictionary, loaded on first use from its address. The theme is named
    /// after the dictionary's file, e.g. "Light.Velvemex" for "../Themes/Light.Velvemex.xaml".
    /// </summary>
    public class LibraryTheme
    {
        private readonly Uri _resourceAddress;
        private ResourceDictionary _resources;

        public LibraryTheme(Uri resourceAddress, LibraryThemeProvider libraryThemeProvider)
        {
            _resourceAddress = resourceAddress;
            Name = Path.GetFileNameWithoutExtension(resourceAddress.OriginalString);
        }

        internal string Name { get; }

        internal ResourceDictionary Resources => _resources ?? (_resources = new ResourceDictionary { Source = _resourceAddress });
    }

    /// <summary>
    /// Supplies library themes; the project passes none.
    /// </summary>
    public abstract class LibraryThemeProvider
    {
    }
}
