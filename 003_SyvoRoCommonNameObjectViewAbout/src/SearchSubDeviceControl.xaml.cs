/*
 * Searches over UDP for the cascaded sub-devices of a chosen main device, lists them, and lets the
 * user drag found rows out of the grid. SetSelectedNetWorkDeviceInfo records the main device and
 * shows its cached results. btnSearch_Click checks the timeout, marks the device as searching and
 * passes a callback to SearchCascadeDevice. That method runs the search on a thread-pool thread.
 * The callback moves back to the UI thread to build rows, store them in a per-device cache and
 * re-enable the controls. Two locks guard the cache and the list of devices being searched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Threading;
using WelneTro;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;
using VCom.DeviceAPI;
using VCom.Windows;
using VCom.Windows.Common;
using VCom.Windows.UiDataGridViewControl;

namespace SyvoRo.Common.NameObjectViewAbout
{
    /// <summary>
    /// SearchSubDeviceControl.xaml 的交互逻辑
    /// </summary>
    public partial class SearchSubDeviceControl : UserControl
    {
        private string m_MainDeviceMACAddress = "";
        private int m_MainDeviceId;
        private int m_MainDeviceType;
        private UiServerTcpCommunication m_Communication;
        private DragAdorner _adorner = null;
        private FrameworkElement _dragScope = null;
        private AdornerLayer _layer = null;
        /// <summary>
        /// Last search result for each main device id, so that selecting a device again shows its
        /// rows without a new search.
        /// </summary>
        private Dictionary<int, ObservableCollection<SubDeviceInfo>> m_CacheSubDeviceInfoList = new Dictionary<int, ObservableCollection<SubDeviceInfo>>();
        private readonly object m_CacheSubDeviceInfoListLock = new object();
        /// <summary>
        /// Ids of main devices whose search is still running; SetSelectedNetWorkDeviceInfo reads it
        /// to keep the search controls disabled when the user returns to a device in mid-search.
        /// </summary>
        private List<int> m_SearchingDevice = new List<int>();
        private readonly object m_SearchingDeviceLock = new object();

        public SearchSubDeviceControl()
        {
            InitializeComponent();
            this.dgvSubDeviceList.MouseMove += dgvNetWorkDeviceList_MouseMove;
        }

        /// <summary>
        /// Starts a copy drag only while the left button is held over the grid and at least one row
        /// is selected; DoDragDrop does not return until the drop ends.
        /// </summary>
        void dgvNetWorkDeviceList_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            UIElement sourceElement = sender as UIElement;
            UiDataGridView dataGridView = sender as UiDataGridView;
            if (sourceElement == null)
                return;
            if (dataGridView == null)
                return;
            if (dataGridView.SelectedItems.Count == 0)
                return;
            _dragScope = Application.Current.MainWindow.Content as FrameworkElement;
            // Removing before adding keeps the handler subscribed once, even though this method
            // runs again on every drag.
            _dragScope.PreviewDragOver -= new DragEventHandler(_dragScope_PreviewDragOver);
            _dragScope.PreviewDragOver += new DragEventHandler(_dragScope_PreviewDragOver);
            bool formerAllowDrop = _dragScope.AllowDrop;
            System.Windows.Controls.Image img = new System.Windows.Controls.Image();

            // With one selected row the data object carries the row itself, and with several it
            // carries a List<object>, so a drop target must accept both shapes.
            if (dataGridView.SelectedItems.Count == 1)
            {
                BaseSearchDeviceInfo baseSearchDeviceInfo = dataGridView.SelectedItem as BaseSearchDeviceInfo;
                if (baseSearchDeviceInfo == null)
                    return;
                img.Source = new BitmapImage(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "TreeIcons", "ComDeviceBase_NORMAL.ico")));
                DataObject dataObj = new DataObject(baseSearchDeviceInfo);
                DragDrop.DoDragDrop(sourceElement, dataObj, DragDropEffects.Copy);
            }
            else
            {
                List<object> baseSearchDeviceInfoList = new List<object>();
                for (int i = 0; i < dataGridView.SelectedItems.Count; i++)
                {
                    if (i == 0)
                    {
                        img.Source = new BitmapImage(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "TreeIcons", "ComDeviceBase_NORMAL.ico")));
                    }
                    // Selected rows that are not BaseSearchDeviceInfo are left out of the dragged
                    // list.
                    BaseSearchDeviceInfo baseSearchDeviceInfo = dataGridView.SelectedItems[i] as BaseSearchDeviceInfo;
                    if (baseSearchDeviceInfo != null)
                    {
                        baseSearchDeviceInfoList.Add(baseSearchDeviceInfo);
                    }
                }
                DataObject dataObj = new DataObject(baseSearchDeviceInfoList);
                DragDrop.DoDragDrop(sourceElement, dataObj, DragDropEffects.Copy);
            }
            img.Width = 32;
            img.Height = 32;
            _dragScope.AllowDrop = formerAllowDrop;
            _adorner = new DragAdorner(_dragScope, img, 0.7);
            _layer = AdornerLayer.GetAdornerLayer(_dragScope);
            _layer.Add(_adorner);
            AdornerLayer.GetAdornerLayer(_dragScope).Remove(_adorner);
            _adorner = null;
        }

        /// <summary>
        /// While an adorner exists, moves it to the pointer position relative to the main window
        /// content.
        /// </summary>
        void _dragScope_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (_adorner != null)
            {
                _adorner.LeftOffset = e.GetPosition(_dragScope).X;
                _adorner.TopOffset = e.GetPosition(_dragScope).Y;
            }
        }

        /// <summary>
        /// Only switches the control to another main device and starts no search; the search
        /// controls stay disabled if a search for this id is already running.
        /// </summary>
        public void SetSelectedNetWorkDeviceInfo(int mainDeviceId, int deviceType, long macAddress, UiServerTcpCommunication communication)
        {
            lock (m_SearchingDeviceLock)
            {
                if (m_SearchingDevice.Contains(mainDeviceId))
                {
                    btnSearch.IsEnabled = false;
                    this.txtTimeOut.IsEnabled = false;
                }
                else
                {
                    btnSearch.IsEnabled = true;
                    this.txtTimeOut.IsEnabled = true;
                }
            }

            // On a little-endian machine, 0x0000112233445566 yields bytes 66 55 44 33 22 11 00 00,
            // and the first six of these become the MAC bytes.
            byte[] addressBytes = new byte[6];
            byte[] temp = BitConverter.GetBytes(macAddress);
            Array.Copy(temp, addressBytes, addressBytes.Length);
            m_MainDeviceMACAddress = DeviceDataParse.BytesToMACString(addressBytes);
            m_MainDeviceType = deviceType;
            m_MainDeviceId = mainDeviceId;
            m_Communication = communication;

            lock (this.m_CacheSubDeviceInfoListLock)
            {
                // Cleared first so that a device with no cached result shows an empty grid instead
                // of the previous device's rows.
                this.dgvSubDeviceList.ItemsSource = null;
                if (m_CacheSubDeviceInfoList.ContainsKey(mainDeviceId))
                {
                    this.dgvSubDeviceList.ItemsSource = m_CacheSubDeviceInfoList[mainDeviceId];
                }
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // No main device has been selected yet.
            if (string.IsNullOrEmpty(m_MainDeviceMACAddress))
                return;
            if (string.IsNullOrEmpty(this.txtTimeOut.Text.Trim()))
            {
                UiMessageBox.ShowDialog("请输入搜索超时时间!", null);
                return;
            }
            uint timeOut = 0;
            // The Value text is parsed, so input such as "abc" becomes 0 and gets the same message
            // as "0"; because timeOut is unsigned, "<= 0" only catches 0.
            if (!UInt32.TryParse(this.txtTimeOut.Value, out timeOut))
            {
                timeOut = 0;
            }
            if (timeOut <= 0)
            {
                UiMessageBox.ShowDialog("超时时间必需大于0!", null);
                return;
            }

            this.txtTimeOut.IsEnabled = false;
            btnSearch.IsEnabled = false;

            // Clearing the cached collection also empties the grid at once if the grid is bound to
            // it.
            lock (this.m_CacheSubDeviceInfoListLock)
            {
                if (m_CacheSubDeviceInfoList.ContainsKey(m_MainDeviceId))
                {
                    m_CacheSubDeviceInfoList[m_MainDeviceId].Clear();
                }
            }

            lock (this.m_SearchingDeviceLock)
            {
                if (!m_SearchingDevice.Contains(m_MainDeviceId))
                {
                    m_SearchingDevice.Add(m_MainDeviceId);
                }
            }

            // The callback runs on a thread-pool thread and receives the searched device id, the
            // raw result and the found count.
            SearchCascadeDevice(m_MainDeviceId, m_MainDeviceType, m_MainDeviceMACAddress, timeOut,
                (mainDeviceId, deviceInfo, count) =>
                {
                    // BeginInvoke makes all grid, button and cache-building work run on the UI
                    // thread.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ObservableCollection<SubDeviceInfo> subDeviceInfoList = new ObservableCollection<SubDeviceInfo>();
                        // A count of 0, which covers both a failed search and an empty one, leaves
                        // the cache as cleared above and shows an empty list.
                        if (count > 0)
                        {
                            try
                            {
                                UiNameObjectManager.Single.GetChildNameObject(m_Communication, (UiClassID)905, mainDeviceId, (UiClassID)903, nameObjectList =>
                                {
                                    // The loop is bounded by both nSearchCount and the length of
                                    // the CascadeDevice array, so neither one alone can index past
                                    // the data.
                                    for (int j = 0; j < deviceInfo.nSearchCount; j++)
                                    {
                                        if (deviceInfo.CascadeDevice != null
                                            && deviceInfo.CascadeDevice.Length > j)
                                        {
                                            SubDeviceInfo info = new SubDeviceInfo();
                                            info.Address = deviceInfo.CascadeDevice[j].nAddress485;
                                            info.ModelString = DeviceModelManager.Single.GetSubDeviceModelString((int)deviceInfo.CascadeDevice[j].dwModel);
                                            info.ModelId = (int)deviceInfo.CascadeDevice[j].dwModel;
                                            info.IsManage = MultiLanguageHelper.GetMultiLanguage("SearchSubDeviceControl.NotAdd", this);
                                            // A row is marked as added when an existing child
                                            // com-device has the same 485 address; the first match
                                            // ends the scan.
                                            if (nameObjectList != null && nameObjectList.Count > 0)
                                            {
                                                foreach (UiNameObject nameObject in nameObjectList)
                                                {
                                                    UiComDeviceBase comDeviceBase = nameObject as UiComDeviceBase;
                                                    if (comDeviceBase != null && comDeviceBase.Address == info.Address)
                                                    {
                                                        info.IsManage = MultiLanguageHelper.GetMultiLanguage("SearchSubDeviceControl.Added", this);
                                                        break;
                                                    }
                                                }
                                            }
                                            subDeviceInfoList.Add(info);
                                        }
                                    }
                                    // Stores the new collection under the device id, replacing any
                                    // earlier one, for later reselection.
                                    lock (m_CacheSubDeviceInfoListLock)
                                    {
                                        if (m_CacheSubDeviceInfoList.ContainsKey(mainDeviceId))
                                        {
                                            m_CacheSubDeviceInfoList[mainDeviceId] = subDeviceInfoList;
                                        }
                                        else
                                        {
                                            m_CacheSubDeviceInfoList.Add(mainDeviceId, subDeviceInfoList);
                                        }
                                    }
                                });
                            }
                            catch
                            {
                            }
                        }
                        // Dropping the id lets SetSelectedNetWorkDeviceInfo enable the search
                        // controls again for this device.
                        lock (m_SearchingDeviceLock)
                        {
                            if (m_SearchingDevice.Contains(mainDeviceId))
                            {
                                m_SearchingDevice.Remove(mainDeviceId);
                            }
                        }
                        // The grid and buttons are updated only if the user is still viewing the
                        // searched device; otherwise the result lives only in the cache. Because
                        // the collection is observable, rows the name-object callback adds show up
                        // whether it runs before or after this binding.
                        if (m_MainDeviceId == mainDeviceId)
                        {
                            btnSearch.IsEnabled = true;
                            this.txtTimeOut.IsEnabled = true;
                            this.dgvSubDeviceList.ItemsSource = null;
                            this.dgvSubDeviceList.ItemsSource = subDeviceInfoList;
                        }
                    }));
                }
            );
        }

        /// <summary>
        /// Opens a device object from the type and MAC, then a UDP connection, then runs the
        /// cascade search. Handles are closed afterwards, and the action is invoked even when a
        /// step fails, with count 0 and an empty deviceInfo.
        /// </summary>
        private void SearchCascadeDevice(int mainDeviceId, int mainDeviceType, string mainDeviceMACAddress, uint timeOut,
            Action<int, SearchCascadeDeviceInfo, int> action)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(
                obj =>
                {
                    SearchCascadeDeviceInfo deviceInfo = new SearchCascadeDeviceInfo();
                    int count = 0;
                    IntPtr networkDeviceHandle = IntPtr.Zero;
                    IntPtr udpHandle = IntPtr.Zero;
                    try
                    {
                        //首先创建对象
                        networkDeviceHandle = KonNaDAPI.CreateNetworkDeviceW(mainDeviceType, IntPtr.Zero, mainDeviceMACAddress);
                        // Each step runs only if the previous handle was created, so a zero handle
                        // skips the search and leaves count at 0.
                        if (networkDeviceHandle != IntPtr.Zero)
                        {
                            //然后创建与对象通信的udp对象
                            udpHandle = KonNaDAPI.CreateUdpConnectW(21677, 21678, null, null, 0);
                            if (udpHandle != IntPtr.Zero)
                            {
                                //根据MAC搜索级联设备，限制只能搜索255台设备
                                count = KonNaDAPI.C2000_SearchCascadeDevice(udpHandle, networkDeviceHandle, ref deviceInfo, 255, timeOut);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TestHelper.OutputMsg("搜索级联设备出错，原因：" + ex.Message, true);
                        count = 0;
                    }
                    // Closes only the handles that were created; errors while closing are ignored
                    // so that the callback still runs.
                    try
                    {
                        if (networkDeviceHandle != IntPtr.Zero)
                            KonNaDAPI.CloseKndHandle(networkDeviceHandle);
                        if (udpHandle != IntPtr.Zero)
                            KonNaDAPI.CloseKndHandle(udpHandle);
                    }
                    catch
                    {
                    }
                    if (action != null)
                        action(mainDeviceId, deviceInfo, count);
                }));
        }
    }

    /// <summary>
    /// Row type for one found sub-device.
    /// </summary>
    public class SubDeviceInfo : BaseSearchDeviceInfo
    {
        /// <summary>
        /// The 485 address reported by the search; it is matched against existing child devices to
        /// mark the row as already added.
        /// </summary>
        public int Address
        {
            get;
            set;
        }
    }
}
