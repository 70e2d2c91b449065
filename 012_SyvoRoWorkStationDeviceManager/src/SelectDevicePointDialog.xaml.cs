/*
 * Lets the user pick one device point, either by browsing the server's device tree or, when the
 * tree is hidden, from one device fixed by the caller. The constructor stores the point-class
 * whitelist and the per-device index exclusions. Init then binds the grid and either loads the
 * tree or fetches that device's points at once. Focusing a station or oil controller node in the
 * tree calls GetDevicePoints, whose callback rebuilds the shared grid collection under a lock and
 * records which device the rows came from. OK copies the chosen row's point into
 * SelectedDevicePoint and closes; Cancel closes without one.
 */
using System.Collections.Generic;
using System.Linq;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiObject;
using VCom.Windows;
using System.Windows;
using System.Collections.ObjectModel;
using WelneTro.Tree;
using VCom.Windows.Common;
using System;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;

namespace SyvoRo.WorkStation.DeviceManager
{
    public partial class SelectDevicePointDialog : BasePopupDialog
    {
        #region 依赖项

        /// <summary>
        /// 是否隐藏设备树  
        /// </summary>
        public static readonly DependencyProperty TreeVisibilityProperty =
            DependencyProperty.Register("TreeVisibility", typeof(Visibility), typeof(SelectDevicePointDialog),
            new UIPropertyMetadata(Visibility.Visible));
        #endregion

        #region 属性

        /// <summary>
        /// 是否使用依赖项
        /// </summary>
        public Visibility TreeVisibility
        {
            get { return (Visibility)GetValue(TreeVisibilityProperty); }
            set { SetValue(TreeVisibilityProperty, value); }
        }

        /// <summary>
        /// Set only by OK, from the selected grid row; it stays null when the dialog is cancelled.
        /// </summary>
        public UiDevicePoint SelectedDevicePoint { get; set; }

        /// <summary>
        /// Set by the constructor when the tree is hidden, and by each GetDevicePoints callback to
        /// the device whose points the grid is showing.
        /// </summary>
        public int SelectedDeviceId { get; set; }

        public UiClassID SelectedDeviceClassId { get; set; }
        #endregion

        #region 事件

        /// <summary>
        /// Connection used to fetch child points; when it is null, GetDevicePoints does nothing and
        /// the grid stays empty.
        /// </summary>
        private UiServerTcpCommunication m_Communication;

        /// <summary>
        /// Bound once as the grid's ItemsSource; every load clears and refills this same instance,
        /// so the binding stays live.
        /// </summary>
        private ObservableCollection<DevicePointInfo> m_DevicePointInfoList = new ObservableCollection<DevicePointInfo>();
        private readonly object m_DevicePointInfoListLock = new object();
        /// <summary>
        /// Point classes allowed into the grid; null lets every class through.
        /// </summary>
        private List<UiClassID> m_showDevicePointClass = new List<UiClassID>();
        /// <summary>
        /// Maps a device id to the point indexes to hide for that device; a null map or a missing
        /// key hides none.
        /// </summary>
        Dictionary<int, List<int>> m_FilterDevicePointIndexList = new Dictionary<int, List<int>>();

        /// <param name="isShowTree">显示设备树</param>
        public SelectDevicePointDialog(UiServerTcpCommunication communication, int deviceId, UiClassID deviceClassId,
            List<UiClassID> showDevicePointClass, Dictionary<int, List<int>> filterDevicePointIndexList,
            bool isShowTree = true)
        {
            this.InitializeComponent();

            this.Header = "选择设备点";
            m_Communication = communication;
            m_showDevicePointClass = showDevicePointClass;
            m_FilterDevicePointIndexList = filterDevicePointIndexList;

            // TreeVisibility must be settled before Init, which reads it to choose between loading
            // the tree and loading this device's points directly.
            if(isShowTree == false)
            {
                this.TreeVisibility = Visibility.Collapsed;
                this.SelectedDeviceId = deviceId;
                this.SelectedDeviceClassId = deviceClassId;
            }
            else
            {
                // With the tree shown, deviceId and deviceClassId are not used for loading; points
                // come from the focused tree node instead.
                this.Width = 750;
                this.Height = 550;
            }
            
            this.Init(deviceId, deviceClassId);
        }

        private void Init(int deviceId, UiClassID deviceClassId)
        {
            // The grid is bound before any load, so rows added later by the callback appear
            // without rebinding.
            this.dgvDevicePoint.ItemsSource = m_DevicePointInfoList;

            //过滤控制器
            this.treeWithSearch.TreeView.FilterItems.AddRange(new List<FilterItem>()
            {
                new FilterItem() { ClassaID = (int)UiClassID.RFID_CONTROLLER}, //RFID控制器
                new FilterItem() { ClassaID = (int)UiClassID.RFID_READER_WRITER}, //RFID读写器
                new FilterItem() { ClassaID = (int)UiClassID.PROSPECT_STATION_CONTROLLER, IsControlSubs = true}, //探测站控制器
                new FilterItem() { ClassaID = (int)UiClassID.YOU_KU_OIL_CONTROLLER, IsControlSubs = true} //油库控制器
            });

            if (this.TreeVisibility == Visibility.Visible)
            {
                this.treeWithSearch.TreeView.LoadData(FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData);
                this.treeWithSearch.TreeView.FocusedNodeChanged += TreeView_FocusedNodeChanged;
            }
            else
            {
                this.GetDevicePoints(deviceId, deviceClassId);
            }
        }

        /// <summary>
        /// Only nodes whose class derives from the station or oil controller classes trigger a
        /// load; focusing any other node leaves the grid showing the previous device.
        /// </summary>
        private void TreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            UiTreeNode currentNode = this.treeWithSearch.TreeView.FocusedNode;
            if (currentNode != null && currentNode.DataNode != null)
            {
                if (UiNameObject.IsDerivedFrom(currentNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.PROSPECT_STATION_CONTROLLER)
                    || UiNameObject.IsDerivedFrom(currentNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.YOU_KU_OIL_CONTROLLER))
                {
                    this.GetDevicePoints(currentNode.DataNode.ObjectInfo.Id, currentNode.DataNode.ObjectInfo.ObjectClassId);
                }
            }
        }

        /// <summary>
        /// 获取设备点数据
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="deviceClassId"></param>
        private void GetDevicePoints(int deviceId, UiClassID deviceClassId)
        {
            if (this.m_Communication != null)
            {
                List<int> filterDevicePointIndexList = null;
                // TryGetValue already leaves the out value null on a miss; the reset makes that
                // explicit. For example, with the map {5: [0, 2]} and device 5, indexes 0 and 2
                // are hidden.
                if(m_FilterDevicePointIndexList != null
                    && m_FilterDevicePointIndexList.TryGetValue(deviceId, out filterDevicePointIndexList) == false)
                {
                    filterDevicePointIndexList = null;
                }
                UiNameObjectManager.Single.GetChildNameObject(m_Communication, deviceClassId, deviceId, UiClassID.DEVICEPOINT, (devicePoints) =>
                    {
                        // The lock covers the clear and the refill together, so two replies can't
                        // mix their rows in the shared collection; the selected id and class are
                        // written here, so they name the device whose reply was handled last.
                        lock (m_DevicePointInfoListLock)
                        {
                            this.SelectedDeviceId = deviceId;
                            this.SelectedDeviceClassId = deviceClassId;
                            this.m_DevicePointInfoList.Clear();
                            if (devicePoints != null && devicePoints.Count > 0)
                            {
                                foreach (UiNameObject item in devicePoints)
                                {
                                    // Three filters apply in turn: class whitelist, the item must
                                    // be a UiDevicePoint, and its index must not be excluded. For
                                    // example, device 5 with points 0 to 3 and exclusions [0, 2]
                                    // yields rows for 1 and 3.
                                    if(m_showDevicePointClass == null || m_showDevicePointClass.Contains(item.ObjectClassId))
                                    {
                                        UiDevicePoint device = item as UiDevicePoint;
                                        if (device != null)
                                        {
                                            if(filterDevicePointIndexList == null || !filterDevicePointIndexList.Contains(device.Index))
                                            {
                                                DevicePointInfo pointInfo = new DevicePointInfo();
                                                pointInfo.DevicePointIndex = device.Index;
                                                pointInfo.DevicePointName = device.FullName;
                                                // The type column shows the localized text for the
                                                // point's class id.
                                                pointInfo.DevicePointType = Services.GetText(device.ObjectClassId);
                                                pointInfo.DevicePoint = device;
                                                this.m_DevicePointInfoList.Add(pointInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    });
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected row, a message is shown and the dialog stays open.
            DevicePointInfo selectInfo = this.dgvDevicePoint.SelectedItem as DevicePointInfo;
            if (selectInfo == null)
            {
                UiMessageBox.ShowDialog(VCom.Util.UiMessageHelper.GetMultiLangMessage("SelectDevicePointDialog.PleaseSelectDevicePoint"), null);
                return;
            }
            this.SelectedDevicePoint = selectInfo.DevicePoint;
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion
    }

    /// <summary>
    /// Row model for the grid; DevicePoint carries the object returned through SelectedDevicePoint.
    /// </summary>
    class DevicePointInfo
    {
        public int DevicePointIndex { get; set; }

        public string DevicePointName { get; set; }

        public string DevicePointType { get; set; }

        public UiDevicePoint DevicePoint { get; set; }
    }
}
