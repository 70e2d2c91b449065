using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyvoRo.Common.NameObjectViewAbout;
using VCom.DeviceAPI;
using VCom.Windows;
using VCom.Windows.Common;
using VCom.Windows.UiDataGridViewControl;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Searches the network for devices (UDP 21677/21678) and lists them; rows are dragged onto the
    /// device tree (one row as NetWorkDeviceInfo, several as List&lt;object&gt;) to add them.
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
    }
}
