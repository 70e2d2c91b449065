/*
 * Builds a PathService on the test output folder, then looks up two texts through
 * MultiLanguageHelper.
 */
using System;
using WelneTro.Utility.MultiLanguage;
using Xunit;

namespace Maps.Tests
{
    public class MapControlTextsTests
    {
        [Fact]
        public void MapViewMenusFindTheirTexts()
        {
            // The new object is thrown away; only constructing it before the lookups matters.
            new PathService(AppContext.BaseDirectory);
            Assert.Equal("编辑", MultiLanguageHelper.GetMultiLanguage("Common.Edit"));
            Assert.NotEqual("Common.IsOfficialVersion", MultiLanguageHelper.GetMultiLanguage("Common.IsOfficialVersion"));
        }
    }
}
