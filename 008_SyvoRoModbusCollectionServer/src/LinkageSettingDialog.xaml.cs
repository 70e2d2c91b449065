/*
 * Edits the linkage entries of one door point in a popup. The constructor copies the caller's
 * entries into a new collection, and add and delete buttons change only that copy. Each row's
 * select button picks a device point through the newest server connection. OK succeeds only when
 * every entry has a control point, and the caller reads LinkageInfoList after OK.
 */
using SyvoRo.WorkStation.DeviceManager;
using SyvoRo.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;

namespace SyvoRo.ModbusCollectionServer
{
    /// <summary>
    /// LinkageSettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class LinkageSettingDialog : BasePopupDialog
    {
        /// <summary>
        /// Defaults to null, but the constructor always sets a new collection.
        /// </summary>
        public static readonly DependencyProperty LinkageInfoListProperty =
           DependencyProperty.Register("LinkageInfoList", typeof(ObservableCollection<LinkageInfo>), typeof(LinkageSettingDialog), new UIPropertyMetadata(null));

        public ObservableCollection<LinkageInfo> LinkageInfoList
        {
            get { return (ObservableCollection<LinkageInfo>)GetValue(LinkageInfoListProperty); }
            set { SetValue(LinkageInfoListProperty, value); }
        }


        public LinkageSettingDialog(System.Collections.ObjectModel.ObservableCollection<LinkageInfo> linkageInfoList)
        {
            InitializeComponent();

            // Add and delete act on this copy, but the LinkageInfo objects are shared with the
            // caller, so control point edits reach the caller's entries even if the dialog is
            // cancelled.
            LinkageInfoList = new ObservableCollection<LinkageInfo>();
            if (linkageInfoList != null)
            {
                foreach (LinkageInfo info in linkageInfoList)
                {
                    LinkageInfoList.Add(info);
                }
            }
            lbLinkage.ItemsSource = LinkageInfoList;
            this.Header = "联动配置";
            this.Width = 700;
            this.Height = 500;
        }

        private void btnSelectPoint_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button's Tag carries the row's LinkageInfo, and clicks without one are ignored.
            if (btn != null&&btn.Tag!=null)
            {
                LinkageInfo info = btn.Tag as LinkageInfo;
                if (info!=null)
                {
                    WelneTro.UiMessage.UiServerTcpCommunication server = null;
                    var serverList = SyvoRo.Data.ServerManager.GlobalServerManager.Communications;
                    if (serverList!=null&&serverList.Count>0)
                    {
                        // The last connection in the global list is used, and with no connection
                        // the click does nothing.
                        server = serverList[serverList.Count - 1];
                    }
                    if (server!=null)
                    {
                        UiDevicePointSelector dialog = new UiDevicePointSelector(server, null, null, null);
                        dialog.ShowDialog(new EventHandler<UiWindowStateChangedEventArgs>((obj, args) =>
                        {
                            if (dialog.DialogResult == DialogResult.OK)
                            {
                                WelneTro.UiObject.UiDevicePoint point = dialog.SelectedDevicePoint as WelneTro.UiObject.UiDevicePoint;
                                if (point!=null)
                                {
                                    // Stored as device ID and point index joined by an underscore,
                                    // for example device 12 and index 3 give "12_3".
                                    info.ControlPoint = string.Format("{0}_{1}", point.ParentDeviceID, point.Index);
                                }
                            }
                        }));
                    }
                }
            }
        }

        private void btnDeleteLinkage_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null && btn.Tag != null)
            {
                LinkageInfo info = btn.Tag as LinkageInfo;
                if (info != null)
                {
                    this.LinkageInfoList.Remove(info);
                }
            }
        }

        private void btnAddLinkage_Click(object sender, RoutedEventArgs e)
        {
            this.LinkageInfoList.Add(new LinkageInfo());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The first entry with a blank or whitespace-only control point shows a message and
            // keeps the dialog open, while an empty list passes.
            foreach (LinkageInfo info in LinkageInfoList)
            {
                if (string.IsNullOrWhiteSpace(info.ControlPoint))
                {
                    UiMessageBox.ShowDialog("请选择联动的设备点", null);
                    return;
                }
            }
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
