using System.IO;
using System.Linq;
using System.Xml.Linq;
using WelneTro.ReportManage;
using WelneTro.Services;
using Xunit;

namespace Reports.Tests
{
    // In the collection that sets the workstation, so its folder stays put while this runs
    [Collection("AlarmEventConfig")]
    public class ReportItemTests
    {
        /// <summary>
        /// ReportItemManageDialog's add writes an item to AllReport.xml; its delete removes the
        /// item's button there, not only its relation, so the next add's key lists no dead item.
        /// </summary>
        [Fact]
        public void ADeletedReportItemLeavesTheFileItsAddWroteItTo()
        {
            string folder = UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\";
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(folder + "AllReport.xml")));
            File.WriteAllText(folder + "AllReport.xml", "<ReportButtons>"
                + "<Button><ReportKey>1</ReportKey><LibraryName>AlarmSearch</LibraryName></Button>"
                + "<Button><ReportKey>5</ReportKey><LibraryName>Boiler weekly</LibraryName><TemplatePath>Boiler weekly</TemplatePath></Button>"
                + "</ReportButtons>");
            File.WriteAllText(folder + "ReportRelation.xml",
                "<ReportRelation><ReportTypeKey value=\"2\"><ReportKey>1</ReportKey><ReportKey>5</ReportKey></ReportTypeKey></ReportRelation>");

            // As the dialog's delete does
            InformationCardHelper.DeleteReportTemplate("5", "");
            InformationCardHelper.DeleteReportRelation("5");

            Assert.Equal(new[] { "1" }, XDocument.Load(folder + "AllReport.xml").Descendants("ReportKey").Select(k => k.Value));
            Assert.Equal(new[] { "1" }, XDocument.Load(folder + "ReportRelation.xml").Descendants("ReportKey").Select(k => k.Value));
        }
    }
}
