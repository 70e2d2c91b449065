using System.Linq;
using VCom.Windows;
using WelneTro.ReportManage;
using Xunit;

namespace VCom.Tests
{
    /// <summary>
    /// The workstation builds the report tab's menu from ReportManageMainMenu.xml through
    /// ReportMainMenuHandler (WorkStationConfig.xml names both) and calls the clicked item's method.
    /// </summary>
    public class MainMenuHandlerTests
    {
        [Fact]
        public void MenuItemsCallTheHandlersViewMethods()
        {
            var handler = new ReportMainMenuHandler("Config\\WorkStation\\MainMenu\\ReportManageMainMenu.xml");
            MainMenuItemInfo view = Assert.Single(handler.MenuItems);
            Assert.Equal(new[] { "ShowList", "ShowIcon" }, view.Items.Select(i => i.MethodName));

            handler.Execute(view.Items[0]);
            Assert.Equal(1, ReportManage.GetCurrentViewStatus());
            handler.Execute(view.Items[1]);
            Assert.Equal(0, ReportManage.GetCurrentViewStatus());
        }
    }
}
