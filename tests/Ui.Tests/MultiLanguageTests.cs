/*
 * Checks that texts come from the dictionary of the selected language. With no selection the
 * language is zh-CN, and after selecting en-EN the same keys give English texts, both through the
 * string extension and through Services.Text. A key found in no dictionary comes back unchanged.
 */
using System;
using WelneTro.Utility.MultiLanguage;
using Xunit;

namespace Ui.Tests
{
    public class MultiLanguageTests
    {
        [Fact]
        public void TextsComeFromTheCurrentLanguageDictionaryAndFollowASwitch()
        {
            // The instance is not kept; it is created only for what its constructor sets up before
            // the lookups.
            new PathService(AppContext.BaseDirectory);
            try
            {
                LanguageService.SelectLanguageItem = null;
                Assert.Equal("zh-CN", Services.Language.CurrentLanguage);
                Assert.Equal("选择全部显示", MultiLanguageHelper.GetMultiLanguage("GeneralLoadPointControl.SelectAllDisplay", this));
                Assert.Equal("关闭", Services.Text.GetText("BatchImprotPointWin.Button.Close"));

                LanguageService.SelectLanguageItem = new LanguageItem("en-EN");
                Assert.Equal("SelectAll", "GeneralLoadPointControl.SelectAllDisplay".GetMultiLanguage(this));
                Assert.Equal("Close", Services.Text.GetText("BatchImprotPointWin.Button.Close", this));

                // a key no dictionary holds is shown as written
                Assert.Equal("不存在的键", "不存在的键".GetMultiLanguage());
            }
            finally
            {
                // Clearing the selection in finally gives later tests the default language again,
                // since the selection is process-wide.
                LanguageService.SelectLanguageItem = null;
            }
        }
    }
}
