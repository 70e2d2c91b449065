/*
 * Saves offline settings to a path where no file exists yet, then reads them back through a new
 * OfflineControllorService built on the same path.
 */
using System.IO;
using WelneTro.Services;
using Xunit;

namespace Ui.Tests
{
    public class OfflineControllorServiceTests
    {
        [Fact]
        public void SaveConfigCreatesTheFileThatDidNotExistYet()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            OfflineControllorService offline = new OfflineControllorService(file);
            offline.EnableOffline = true;
            offline.UniversalCardData = 123456;

            offline.SaveConfig();

            OfflineControllorService reloaded = new OfflineControllorService(file);
            // The file is deleted before the asserts, since the reloaded values are already held
            // in memory.
            File.Delete(file);
            Assert.True(reloaded.EnableOffline);
            Assert.Equal(123456, reloaded.UniversalCardData);
        }
    }
}
