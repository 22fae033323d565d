/*
 * Keeps at most one theme dictionary merged into the application's resources, holding it in a
 * static field so a later load or reset can remove it.
 */
using System;
using System.Reflection;
using System.Windows;

namespace Garrovel.WpfDocking.Windows.Docking
{
    public static class Themes
    {
        private static ResourceDictionary _sCurrentTheme = null;

        public static void Load(string themeName)
        {
            // The assembly's simple name is the text before the first comma, so theme "Dark" gives
            // "/Name;component/themes/Dark.xaml".
            Load(new Uri($"/{Assembly.GetExecutingAssembly().FullName?.Split(',')[0]};component/themes/{themeName}.xaml", UriKind.RelativeOrAbsolute));
        }

        public static void Load(Uri themeSource)
        {
            // Removing the previous theme first keeps its resources from lingering alongside the
            // new one.
            Reset();
            _sCurrentTheme = new ResourceDictionary
            {
                Source = themeSource,
            };
            Application.Current.Resources.MergedDictionaries.Add(_sCurrentTheme);
        }

        public static void Reset()
        {
            Application.Current.Resources.MergedDictionaries.Remove(_sCurrentTheme);
           _sCurrentTheme = null;
        }
    }
}
