/*
 * Markup extension that resolves Key once, when the XAML loads. It returns the translated string,
 * the key itself when there is no entry, or an empty string when no key is set.
 */
namespace WelneTro.Utility.MultiLanguage
{
    using System;
    using System.Windows.Markup;

    /// <summary>
    /// XAML 中取文本: {cc:Text 键}
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class TextExtension : MarkupExtension
    {
        public TextExtension()
        {
        }

        public TextExtension(object key)
        {
            Key = key;
        }

        public object Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Key == null ? string.Empty : MultiLanguageHelper.GetMultiLanguage(Key.ToString());
        }
    }
}
