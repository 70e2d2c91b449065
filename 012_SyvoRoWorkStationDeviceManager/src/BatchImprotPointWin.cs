using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using VCom.Windows;
using VCom.Windows.Common;
using WelneTro.Common;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Applies a list of point rows to several devices, one device after the other: as new points
    /// (GeneralLoadPointControl's import), or, for batch edit, onto the devices' points of the same
    /// index (BatchEditDevicePointControl's batch edit). One BathImportObject row a device, with
    /// its tree path and progress; failures are listed below.
    /// </summary>
    public class BatchImprotPointWin : BasePopupDialog
    {
        private readonly List<UiObjectIdentity> m_Targets;
        private readonly UiServerTcpCommunication m_Communication;
        private readonly ObservableCollection<GeneralDevicePoint> m_Points;
        private readonly bool m_IsBatchEdit;
        private readonly ObservableCollection<BathImportObject> m_Rows = new ObservableCollection<BathImportObject>();
        private readonly ListBox m_lstResult = new ListBox { Height = 80, Margin = new Thickness(0, 5, 0, 5) };
        private readonly Button m_btnStart = new Button { MinWidth = 75, Margin = new Thickness(0, 0, 8, 0) };
        private readonly Button m_btnClose = new Button { MinWidth = 75 };

        public BatchImprotPointWin(List<UiObjectIdentity> targets, UiServerTcpCommunication communication, ObservableCollection<GeneralDevicePoint> points, bool isBatchEdit)
        {
            m_Targets = targets;
            m_Communication = communication;
            m_Points = points;
            m_IsBatchEdit = isBatchEdit;
            m_btnStart.Content = MultiLanguageHelper.GetMultiLanguage("BatchImprotPointWin.Button.Import", this);
            m_btnClose.Content = MultiLanguageHelper.GetMultiLanguage("BatchImprotPointWin.Button.Close", this);

            foreach (UiObjectIdentity target in m_Targets)
            {
                UiTreeDataNode node = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetNode(communication.TopLevelServerNodeID, target.ClassId, target.Id);
                m_Rows.Add(new BathImportObject
                {
                    DataNode = node,
                    ObjectPath = node != null ? node.FullPath : target.ToString(),
                    MinNum = 0,
                    MaxNum = points.Count,
                });
            }

            FrameworkElementFactory bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetBinding(RangeBase.MinimumProperty, new Binding("MinNum"));
            bar.SetBinding(RangeBase.MaximumProperty, new Binding("MaxNum"));
            bar.SetBinding(RangeBase.ValueProperty, new Binding("Plan"));
            bar.SetValue(FrameworkElement.WidthProperty, 200.0);
            bar.SetValue(FrameworkElement.HeightProperty, 14.0);
            GridView columns = new GridView();
            columns.Columns.Add(new GridViewColumn { Header = "设备", Width = 380, DisplayMemberBinding = new Binding("ObjectPath") });
            columns.Columns.Add(new GridViewColumn { Header = "进度", CellTemplate = new DataTemplate { VisualTree = bar } });
            ListView rows = new ListView { View = columns, ItemsSource = m_Rows };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(m_btnStart);
            buttons.Children.Add(m_btnClose);
            DockPanel root = new DockPanel { Margin = new Thickness(10) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel.SetDock(m_lstResult, Dock.Bottom);
            root.Children.Add(buttons);
            root.Children.Add(m_lstResult);
            root.Children.Add(rows);
            this.Content = root;

            m_btnStart.Click += (s, e) =>
            {
                m_btnStart.IsEnabled = false;
                m_btnClose.IsEnabled = false;
                m_lstResult.Items.Clear();
                ApplyTo(0);
            };
            m_btnClose.Click += (s, e) => this.Close();
        }

        /// <summary>
        /// Applies the rows to the device at <paramref name="index"/>, then to the next one.
        /// </summary>
        private void ApplyTo(int index)
        {
            if (index >= m_Targets.Count)
            {
                m_btnClose.IsEnabled = true;
                return;
            }
            UiObjectIdentity target = m_Targets[index];
            BathImportObject row = m_Rows[index];
            row.Plan = 0;
            UiNameObjectManager.Single.GetNameObject(m_Communication, target.Id, target.ClassId, nameObject =>
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (nameObject == null)
                    {
                        m_lstResult.Items.Add(row.ObjectPath);
                        ApplyTo(index + 1);
                    }
                    else if (m_IsBatchEdit)
                    {
                        BatchEditDevicePointControl batchEdit = new BatchEditDevicePointControl(ItemDisplayerBuilder.CreateItemDisplayer(nameObject), m_Communication);
                        batchEdit.PlanValueChanage += plan => row.Plan = plan;
                        batchEdit.AllDevicePointLoadEnd += () => batchEdit.batchEditAllDevicePoint(m_Points);
                        batchEdit.ImportEnd += () =>
                        {
                            row.Plan = row.MaxNum;
                            ApplyTo(index + 1);
                        };
                    }
                    else
                    {
                        // Failed points are reported as they come; the last call (true) ends the device.
                        GeneralLoadPointControl load = new GeneralLoadPointControl();
                        load.addNewDevicePoint(m_Points, nameObject, m_Communication, (result, error, count) =>
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (!result)
                                {
                                    m_lstResult.Items.Add(row.ObjectPath + ": " + Services.GetText(error));
                                    return;
                                }
                                row.Plan = row.MaxNum;
                                ApplyTo(index + 1);
                            })));
                    }
                })));
        }
    }
}
