/*
 * Edits and saves the remote door settings in a popup. Init loads the saved config into three
 * dependency properties, or leaves their defaults of disabled, port 7850 and a null list when none
 * is loaded. Row buttons set a point's door point, linkage list or status point list through child
 * dialogs. OK validates the port and saves through RemoteOpenDoorHelper, and the App restarts the
 * HTTP server when the result is OK.
 */
using SyvoRo.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using VCom.Windows.UiDataGridViewControl;

namespace SyvoRo.ModbusCollectionServer
{
    /// <summary>
    /// RemoteOpenDoorConfigDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RemoteOpenDoorConfigDialog : BasePopupDialog
    {
        public RemoteOpenDoorConfigDialog()
        {
            InitializeComponent();
            Init();
        }

        public static readonly DependencyProperty OpenDoorEnabledProperty =
           DependencyProperty.Register("OpenDoorEnabled", typeof(bool), typeof(RemoteOpenDoorConfigDialog), new UIPropertyMetadata(false));
        public static readonly DependencyProperty PortProperty =
           DependencyProperty.Register("Port", typeof(int), typeof(RemoteOpenDoorConfigDialog), new UIPropertyMetadata(7850));
        public static readonly DependencyProperty OpenDoorPointListProperty =
           DependencyProperty.Register("OpenDoorPointList", typeof(ObservableCollection<OpenDoorPointInfo>), typeof(RemoteOpenDoorConfigDialog), new UIPropertyMetadata(null));

        public bool OpenDoorEnabled
        {
            get { return (bool)GetValue(OpenDoorEnabledProperty); }
            set { SetValue(OpenDoorEnabledProperty, value); }
        }
        public int Port
        {
            get { return (int)GetValue(PortProperty); }
            set { SetValue(PortProperty, value); }
        }
        public ObservableCollection<OpenDoorPointInfo> OpenDoorPointList
        {
            get { return (ObservableCollection<OpenDoorPointInfo>)GetValue(OpenDoorPointListProperty); }
            set { SetValue(OpenDoorPointListProperty, value); }
        }

        private void Init()
        {
            this.Header = "远程开门配置";
            this.Width = 800;
            this.Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            OpenDoorConfig config = RemoteOpenDoorHelper.Single.LoadConfig();
            if (config != null)
            {
                OpenDoorEnabled = config.OpenDoorEnabled;
                Port = config.Port;
                // The loaded list itself is bound, not a copy, so add and delete change the config
                // object directly.
                OpenDoorPointList = config.OpenDoorPointInfoList;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (OpenDoorEnabled)
            {
                // The port range 1 to 65535 is checked only when the feature is enabled, so a
                // disabled config is saved with any port.
                if (Port > 65535 || Port < 1)
                {
                    UiMessageBox.ShowDialog("端口号不正确!", null);
                    return;
                }
            }

            OpenDoorConfig config = new OpenDoorConfig();
            config.OpenDoorEnabled = OpenDoorEnabled;
            config.Port = Port;
            config.OpenDoorPointInfoList = OpenDoorPointList;
            // On a failed save the dialog stays open with an error, so the caller's OK handling
            // does not run.
            if (RemoteOpenDoorHelper.Single.SaveConfig(config))
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                UiMessageBox.ShowDialog("保存失败!", null);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void btnSelectPoint_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null && btn.Tag != null)
            {
                OpenDoorPointInfo info = btn.Tag as OpenDoorPointInfo;
                if (info != null)
                {
                    WelneTro.UiMessage.UiServerTcpCommunication server = null;
                    var serverList = SyvoRo.Data.ServerManager.GlobalServerManager.Communications;
                    if (serverList != null && serverList.Count > 0)
                    {
                        // The newest server connection supplies the point selector, and without
                        // one the click does nothing.
                        server = serverList[serverList.Count - 1];
                    }
                    if (server != null)
                    {
                        SyvoRo.WorkStation.DeviceManager.UiDevicePointSelector dialog = new SyvoRo.WorkStation.DeviceManager.UiDevicePointSelector(server, null, null, null);
                        dialog.ShowDialog(new EventHandler<UiWindowStateChangedEventArgs>((obj, args) =>
                        {
                            if (dialog.DialogResult == DialogResult.OK)
                            {
                                WelneTro.UiObject.UiDevicePoint point = dialog.SelectedDevicePoint as WelneTro.UiObject.UiDevicePoint;
                                if (point != null)
                                {
                                    // Built the same way as a linkage control point, for example
                                    // device 12 and index 3 give "12_3".
                                    info.OpenDoorPoint = string.Format("{0}_{1}", point.ParentDeviceID, point.Index);
                                }
                            }
                        }));
                    }
                }
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // OpenDoorPointList is the loaded config's list, which LoadConfig always gives, empty at least.
            OpenDoorPointList.Add(new OpenDoorPointInfo());
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            List<OpenDoorPointInfo> tmpList = new List<OpenDoorPointInfo>();
            // The selected items are copied out first, because removing from the bound list while
            // enumerating SelectedItems would change that selection mid-loop.
            foreach (var item in dgvOpenDoorPointList.SelectedItems)
            {
                var point = item as OpenDoorPointInfo;
                if (point != null)
                {
                    tmpList.Add(point);
                }
            }
            if (tmpList.Count > 0)
            {
                foreach (var item in tmpList)
                {
                    OpenDoorPointList.Remove(item);
                }
            }
            else
            {
                UiMessageBox.ShowDialog("请选择要删除的门点!", null);
            }
        }

        private void btnLinkage_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null && btn.Tag != null)
            {
                OpenDoorPointInfo info = btn.Tag as OpenDoorPointInfo;
                if (info != null)
                {
                    // The child dialog works on a copy of the list, so cancelling leaves this
                    // point's list unchanged.
                    LinkageSettingDialog dialog = new LinkageSettingDialog(info.LinkageInfoList);
                    dialog.ShowDialog(new EventHandler<UiWindowStateChangedEventArgs>((obj, args) =>
                    {
                        if (dialog.DialogResult == DialogResult.OK)
                        {
                            // Replaces the point's list with the dialog's new collection instead
                            // of merging into the old one.
                            info.LinkageInfoList = dialog.LinkageInfoList;
                        }
                    }));
                }
            }
        }

        private void btnSettingStatusPoint_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null && btn.Tag != null)
            {
                OpenDoorPointInfo info = btn.Tag as OpenDoorPointInfo;
                if (info != null)
                {
                    WelneTro.UiMessage.UiServerTcpCommunication server = null;
                    var serverList = SyvoRo.Data.ServerManager.GlobalServerManager.Communications;
                    if (serverList != null && serverList.Count > 0)
                    {
                        server = serverList[serverList.Count - 1];
                    }
                    // A server connection is required to open the status dialog, even though the
                    // server itself is not passed to it.
                    if (server != null)
                    {
                        StatusPointSettingDialog dialog = new StatusPointSettingDialog(info.StatusPointList);
                        dialog.ShowDialog(new EventHandler<UiWindowStateChangedEventArgs>((obj, args) =>
                        {
                            if (dialog.DialogResult == DialogResult.OK)
                            {
                                // Like the linkage list, the status list is replaced only when the
                                // dialog returns OK.
                                info.StatusPointList = dialog.StatusPointInfoList;
                            }
                        }));
                    }
                }
            }
        }
    }
}
