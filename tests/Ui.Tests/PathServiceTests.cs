/*
 * Writes a WorkStationConfig.xml into the config folder, then sets the static WorkStationId. It
 * checks that PathService takes the folder, title and description from the element named by that
 * id.
 */
using System.IO;
using WelneTro.Services;
using Xunit;

namespace Ui.Tests
{
    public class PathServiceTests
    {
        [Fact]
        public void WorkStationIdPicksItsConfigAndHelpFoldersFromWorkStationConfig()
        {
            PathService path = new PathService();
            Directory.CreateDirectory(path.ConfigPath);
            File.WriteAllText(Path.Combine(path.ConfigPath, "WorkStationConfig.xml"),
                "<Root><WS7><configFolder folder=\"Desk7\" Title=\"Desk seven\" Description=\"front desk\" /></WS7></Root>");

            PathService.WorkStationId = "WS7";

            Assert.Equal(Path.Combine(path.ConfigPath, "Desk7"), path.WorkStationConfigPath);
            // HelpPath appends Help\ and the folder name straight onto AppPath, with no
            // Path.Combine.
            Assert.Equal(path.AppPath + "Help\\Desk7", path.HelpPath);
            Assert.Equal("Desk seven", path.WorkStationInfo.m_strName);
            Assert.Equal("front desk", path.WorkStationInfo.m_strDescription);
        }
    }
}
