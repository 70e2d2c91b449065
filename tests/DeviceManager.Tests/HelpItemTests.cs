/*
 * Checks that help for each device dialog's type name leads to a shipped help XML file, and that
 * every HelpItem in that file names a page file that exists. The test replaces
 * HelpService.Help.ShowHelpAction with a capture of the file path, so no window opens, and puts
 * the original handler back afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WelneTro.Services;
using Xunit;

namespace DeviceManager.Tests
{
    /// <summary>
    /// The Help buttons of EditDevicePoint, EditDevicePointSelect and IntValueDescriptionDialog call
    /// HelpService.Help.ShowHelp(this, ""), which looks for Help\WorkStation\HelpItem\&lt;type&gt;.xml.
    /// </summary>
    public class HelpItemTests
    {
        [Theory]
        [InlineData("SyvoRo.WorkStation.DeviceManager.EditDevicePoint")]
        [InlineData("SyvoRo.WorkStation.DeviceManager.EditDevicePointSelect")]
        [InlineData("SyvoRo.WorkStation.DeviceManager.IntValueDescriptionDialog")]
        public void HelpOfADeviceDialogShowsItsShippedItemsWithTheirPages(string type)
        {
            // Points the help lookup at the Help\WorkStation folder copied next to the test
            // binaries.
            UiServices.Path.HelpPath = Path.Combine(AppContext.BaseDirectory, "Help", "WorkStation");
            string shown = null;
            ShowHelpActionHanlder showWindow = HelpService.Help.ShowHelpAction;
            // The handler only records the help file path it is given.
            HelpService.Help.ShowHelpAction = file => shown = file;
            try
            {
                HelpService.Help.ShowHelp(type);
            }
            finally
            {
                // The handler is shared state, so it is restored even when ShowHelp throws.
                HelpService.Help.ShowHelpAction = showWindow;
            }

            // A null here means no help file was found for the type and nothing was handed to the
            // action.
            Assert.NotNull(shown);
            var items = XDocument.Load(shown).Root.Elements("HelpItem").ToList();
            Assert.NotEmpty(items);
            // OperFile is relative to the help file's folder, as the help window opens it
            Assert.All(items, item => Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(shown),
                item.Attribute("OperFile").Value.Replace('\\', Path.DirectorySeparatorChar)))));
        }
    }
}
