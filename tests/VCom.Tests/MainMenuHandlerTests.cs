using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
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
            MainMenuItemInfo view = handler.MenuItems[0];
            Assert.Equal(new[] { "ShowList", "ShowIcon" }, view.Items.Select(i => i.MethodName));

            handler.Execute(view.Items[0]);
            Assert.Equal(1, ReportManage.GetCurrentViewStatus());
            handler.Execute(view.Items[1]);
            Assert.Equal(0, ReportManage.GetCurrentViewStatus());
        }

        /// <summary>
        /// As the workstation's MainWindow loads each tab of WorkStationConfig.xml: every item of its
        /// main-menu file names a method that Execute finds on the tab's handler (the dialogs those
        /// methods open are WPF, so they are not called here).
        /// </summary>
        [Fact]
        public void EveryMainMenuItemNamesAMethodOfItsTabsHandler()
        {
            foreach (XElement tab in XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Config", "WorkStationConfig.xml")).Root.Element("WorkStation").Elements("Tab"))
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, (string)tab.Attribute("Assembly")));
                Type type = assembly.GetType((string)tab.Attribute("MainMenuHandler"), true);
                BaseTabMainMenuHandler handler = (BaseTabMainMenuHandler)Activator.CreateInstance(type, (string)tab.Attribute("MainMenuFile"));
                List<MainMenuItemInfo> items = handler.MenuItems.SelectMany(i => i.Items.Prepend(i)).Where(i => i.MethodName != "").ToList();
                Assert.NotEmpty(items);
                foreach (MainMenuItemInfo item in items)
                {
                    Assert.True(type.GetMethod(item.MethodName, Type.EmptyTypes) != null || type.GetMethod(item.MethodName, new[] { typeof(Dictionary<string, string>) }) != null, item.MethodName);
                }
            }
        }
    }
}
