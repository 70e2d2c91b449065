/*
 * Picks the localized caption for an import or export button. The bound bool chooses between the
 * relation and template wordings, and the converter parameter chooses import or export. Strings
 * come from MultiLanguageHelper under keys scoped to EditCustomSimplenessWin. ConvertBack returns
 * the value unchanged.
 */
using System;
using System.Windows.Data;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    public class ImExportContentConverter : IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? isRelation = value as bool?;
            // Only an actual true selects the relation captions. False, null and non-bool values
            // all fall through to the template captions.
            if (isRelation != null && isRelation == true)
            {
                // The parameter's content is never read: any non-null parameter selects the export
                // caption, and a missing one selects import.
                if (parameter == null)//导入
                {
                    return MultiLanguageHelper.GetMultiLanguage("EditCustomSimplenessWin.ImportRelation", typeof(EditCustomSimplenessWin));
                }
                else//导出
                {
                    return MultiLanguageHelper.GetMultiLanguage("EditCustomSimplenessWin.ExportRelation", typeof(EditCustomSimplenessWin));
                }
            }
            else
            {
                if (parameter == null)//导入
                {
                    return MultiLanguageHelper.GetMultiLanguage("EditCustomSimplenessWin.ImportTemeplate", typeof(EditCustomSimplenessWin));
                }
                else//导出
                {
                    return MultiLanguageHelper.GetMultiLanguage("EditCustomSimplenessWin.ExportTemeplate", typeof(EditCustomSimplenessWin));
                }
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
