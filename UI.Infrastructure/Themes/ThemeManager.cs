/*
 * Applies a theme: the resource dictionary Themes/<name>.xaml of this assembly is merged into the
 * application's resources in place of the theme applied before.
 */
using System;
using System.Windows;

namespace Agilent.CyvaVik.UI.Themes
{
    public static class ThemeManager
    {
        public static ResourceDictionary CurrentThemeResourceDictionary { get; private set; }

        public static void ApplyTheme(Application application, string themeName)
        {
            var theme = new ResourceDictionary
            {
                Source = new Uri(string.Format("/{0};component/Themes/{1}.xaml", typeof(ThemeManager).Assembly.GetName().Name, themeName), UriKind.Relative)
            };
            var dictionaries = application.Resources.MergedDictionaries;
            if (CurrentThemeResourceDictionary != null)
                dictionaries.Remove(CurrentThemeResourceDictionary);
            dictionaries.Add(theme);
            CurrentThemeResourceDictionary = theme;
        }
    }
}
