// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// StyleManager, which puts the library's theme into the application's resources.
using System;
using System.Windows;

namespace VCom.Windows
{
    public static class StyleManager
    {
        static ResourceDictionary s_Theme;

        /// <summary>
        /// Merges the theme named <paramref name="styleName"/> (Themes/&lt;name&gt;.xaml of this
        /// library; empty: the generic theme) into the application's resources, once.
        /// </summary>
        public static void LoadStyle(string styleName)
        {
            Application app = Application.Current;
            if (app == null)
            {
                return;
            }
            string name = string.IsNullOrEmpty(styleName) ? "Generic" : styleName;
            ResourceDictionary theme = new ResourceDictionary { Source = new Uri("/VCom.Windows;component/Themes/" + name + ".xaml", UriKind.Relative) };
            if (s_Theme != null)
            {
                app.Resources.MergedDictionaries.Remove(s_Theme);
            }
            app.Resources.MergedDictionaries.Add(theme);
            s_Theme = theme;
        }

        /// <summary>The application's style of that key; null when there is none.</summary>
        public static Style GetStyle(string key)
        {
            Application app = Application.Current;
            return app == null ? null : app.TryFindResource(key) as Style;
        }
    }
}
