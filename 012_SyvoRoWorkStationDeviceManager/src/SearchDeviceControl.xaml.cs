using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyvoRo.Common.DeviceSettingAbout;
using SyvoRo.Common.NameObjectViewAbout;
using VCom.DeviceAPI;
using VCom.Windows;
using VCom.Windows.Common;
using VCom.Windows.UiDataGridViewControl;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Searches the network for devices (UDP 21677/21678) and lists them; rows are dragged onto the
    /// device tree (one row as NetWorkDeviceInfo, several as List&lt;object&gt;) to add them. A row's
    /// menu opens the device's settings and its setting log, and a converter's config download.
    /// </summary>
    public partial class SearchDeviceControl : UserControl
    {
        private ObservableCollection<NetWorkDeviceInfo> m_DeviceInfoList = new ObservableCollection<NetWorkDeviceInfo>();

        public SearchDeviceControl()
        {
            InitializeComponent();
            this.dgvNetWorkDeviceList.ItemsSource = m_DeviceInfoList;
            this.dgvNetWorkDeviceList.MouseMove += dgvNetWorkDeviceList_MouseMove;
        }

        void dgvNetWorkDeviceList_MouseMove(object sender, MouseEventArgs e)
        {
            UiDataGridView dataGridView = sender as UiDataGridView;
            if (e.LeftButton != MouseButtonState.Pressed || dataGridView == null || dataGridView.SelectedItems.Count == 0)
                return;
            if (dataGridView.SelectedItems.Count == 1)
            {
                DragDrop.DoDragDrop(dataGridView, new DataObject(dataGridView.SelectedItem), DragDropEffects.Copy);
            }
            else
            {
                List<object> deviceInfoList = new List<object>();
                foreach (object item in dataGridView.SelectedItems)
                {
                    deviceInfoList.Add(item);
                }
                DragDrop.DoDragDrop(dataGridView, new DataObject(deviceInfoList), DragDropEffects.Copy);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            int timeOut;
            if (!Int32.TryParse(this.txtTimeOut.Text.Trim(), out timeOut) || timeOut <= 0)
            {
                UiMessageBox.ShowDialog("超时时间必需大于0!", null);
                return;
            }
            btnSearch.IsEnabled = false;
            m_DeviceInfoList.Clear();
            ThreadPool.QueueUserWorkItem(state =>
            {
                SearchNetworkDeviceInfo[] infos = new SearchNetworkDeviceInfo[255];
                int count = 0;
                IntPtr udpHandle = KonNaDAPI.CreateUdpConnectW(21677, 21678, null, null, 0);
                if (udpHandle != IntPtr.Zero)
                {
                    count = KonNaDAPI.C2000_SearchNetworkDevice(udpHandle, infos, infos.Length, timeOut);
                    KonNaDAPI.CloseKndHandle(udpHandle);
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    for (int i = 0; i < count; i++)
                    {
                        NetWorkDeviceInfo info = new NetWorkDeviceInfo();
                        info.ModelId = infos[i].dwModel;
                        info.ModelString = DeviceModelManager.Single.GetDeviceModelString((int)infos[i].dwModel);
                        info.MAC = DeviceDataParse.BytesToMACString(infos[i].byMac);
                        info.IP = new IPAddress(infos[i].dwIP).ToString();
                        info.SearchDeviceInfo = infos[i];
                        // A found device has no name yet; it is added under its model's name.
                        info.Name = info.ModelString;
                        m_DeviceInfoList.Add(info);
                    }
                    btnSearch.IsEnabled = true;
                }));
            });
        }

        /// <summary>
        /// 协议配置下载只用于转换器(设置数据192字节)
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            NetWorkDeviceInfo info = this.dgvNetWorkDeviceList.SelectedItem as NetWorkDeviceInfo;
            DeviceModelInfo modelInfo = info == null ? null : DeviceModelManager.Single.GetDeviceModelInfo(info.ModelId);
            this.miConverterDownload.Visibility = modelInfo != null && modelInfo.SetttingInfoByteCount == 192 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 读出设备的设置数据, 打开型号和数据长度对应的设置对话框
        /// </summary>
        private void miDeviceSetting_Click(object sender, RoutedEventArgs e)
        {
            NetWorkDeviceInfo info = this.dgvNetWorkDeviceList.SelectedItem as NetWorkDeviceInfo;
            if (info == null)
                return;
            byte[] settingData = DeviceSettingManager.Single.GetNetWorkDeviceSettingData(info.ModelId, info.MAC, info.IP);
            DeviceSettingConfigInfo configInfo = settingData == null ? null : DeviceSettingConfigManager.Single.GetDeviceSettingConfigInfo(info.ModelId, settingData.Length);
            BaseSettingDialog dialog = DeviceSettingConfigManager.Single.GetDeviceSettingDialog(configInfo);
            if (dialog == null)
            {
                UiMessageBox.ShowDialog("读取设备设置失败!", null);
                return;
            }
            dialog.Init(configInfo, info.SearchDeviceInfo, settingData);
            dialog.ShowDialog(null);
        }

        private void miDeviceLog_Click(object sender, RoutedEventArgs e)
        {
            NetWorkDeviceInfo info = this.dgvNetWorkDeviceList.SelectedItem as NetWorkDeviceInfo;
            if (info != null)
                new LogViewDialog(info).ShowDialog(null);
        }

        private void miConverterDownload_Click(object sender, RoutedEventArgs e)
        {
            NetWorkDeviceInfo info = this.dgvNetWorkDeviceList.SelectedItem as NetWorkDeviceInfo;
            if (info != null)
                new ConverterDeviceDownloadDialog(info.ModelId, info.MAC, info.IP).ShowDialog(null);
        }
    }
}
