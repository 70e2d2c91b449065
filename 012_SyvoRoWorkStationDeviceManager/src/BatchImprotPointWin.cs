using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using VCom.Windows.Common;
using WelneTro.Common;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Applies a list of point rows to several devices, one device after the other: as new points
    /// (GeneralLoadPointControl's import), or, for batch edit, onto the devices' points of the same
    /// index (BatchEditDevicePointControl's batch edit). One line of result a device.
    /// </summary>
    public class BatchImprotPointWin : BasePopupDialog
    {
        private readonly List<UiObjectIdentity> m_Targets;
        private readonly UiServerTcpCommunication m_Communication;
        private readonly ObservableCollection<GeneralDevicePoint> m_Points;
        private readonly bool m_IsBatchEdit;
        private readonly ListBox m_lstResult = new ListBox();
        private readonly ProgressBar m_Progress = new ProgressBar { Height = 16, Margin = new Thickness(0, 5, 0, 5) };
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

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(m_btnStart);
            buttons.Children.Add(m_btnClose);
            DockPanel root = new DockPanel { Margin = new Thickness(10) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel.SetDock(m_Progress, Dock.Bottom);
            root.Children.Add(buttons);
            root.Children.Add(m_Progress);
            root.Children.Add(m_lstResult);
            this.Content = root;

            m_Progress.Maximum = m_Targets.Count;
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
            m_Progress.Value = index;
            if (index >= m_Targets.Count)
            {
                m_lstResult.Items.Add("完成");
                m_btnClose.IsEnabled = true;
                return;
            }
            UiObjectIdentity target = m_Targets[index];
            UiNameObjectManager.Single.GetNameObject(m_Communication, target.Id, target.ClassId, nameObject =>
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (nameObject == null)
                    {
                        m_lstResult.Items.Add(target.ToString() + ": 失败");
                        ApplyTo(index + 1);
                    }
                    else if (m_IsBatchEdit)
                    {
                        BatchEditDevicePointControl batchEdit = new BatchEditDevicePointControl(ItemDisplayerBuilder.CreateItemDisplayer(nameObject), m_Communication);
                        batchEdit.AllDevicePointLoadEnd += () => batchEdit.batchEditAllDevicePoint(m_Points);
                        batchEdit.ImportEnd += () =>
                        {
                            m_lstResult.Items.Add(nameObject.FullName + ": 完成");
                            ApplyTo(index + 1);
                        };
                    }
                    else
                    {
                        GeneralLoadPointControl load = new GeneralLoadPointControl();
                        load.addNewDevicePoint(m_Points, nameObject, m_Communication, (result, error, count) =>
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                m_lstResult.Items.Add(nameObject.FullName + (result ? ": 成功" : ": 失败 " + error));
                                ApplyTo(index + 1);
                            })));
                    }
                })));
        }
    }
}
