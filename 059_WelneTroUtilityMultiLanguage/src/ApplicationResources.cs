/*
 * Publishes the current language's texts to WPF as one merged resource dictionary, replacing the
 * one merged by the previous call.
 */
namespace WelneTro.Utility.MultiLanguage
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// 当前语言的文本作为程序资源字典
    /// </summary>
    internal static class ApplicationResources
    {
        private static ResourceDictionary s_dictionary;

        public static void Apply(Dictionary<string, string> texts)
        {
            Application application = Application.Current;
            // Without a running WPF Application the texts are ignored.
            if (application == null)
            {
                return;
            }
            // The work is queued to the UI thread, and texts is read only when it runs.
            application.Dispatcher.BeginInvoke(new Action(() =>
            {
                ResourceDictionary dictionary = new ResourceDictionary();
                foreach (KeyValuePair<string, string> text in texts)
                {
                    dictionary[text.Key] = text.Value;
                }
                if (s_dictionary != null)
                {
                    // Removing the previous dictionary keeps a single language dictionary merged.
                    application.Resources.MergedDictionaries.Remove(s_dictionary);
                }
                application.Resources.MergedDictionaries.Add(dictionary);
                s_dictionary = dictionary;
            }));
        }
    }
}
