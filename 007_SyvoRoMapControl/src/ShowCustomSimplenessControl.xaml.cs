/*
 * Shows a custom "simple screen" map for one network object and keeps its device-point cells
 * updated from server messages. When the control is loaded it fetches the screen template, loads
 * its background image and ornament items, resizes the host window, and then loads every custom
 * cell one at a time through chained callbacks, asking the server for each bound point's current
 * value. Afterwards, value reports arriving on the shared TCP connection are matched by key
 * against the cells collected in m_dicKeyMapItems. Loading stops, and the report subscription is
 * removed, once the host window closes. A resize grip lets the user drag the window while keeping
 * the background image's aspect ratio, and a small singleton edits the selected cell of a map
 * table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using SyvoRo.Windows;
using VCom.Windows;
using WelneTro.MapCtrl;
using WelneTro.MessageCommonStruct;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using SyvoRo.Data;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 显示自定义简易画面控件
    /// </summary>
    public partial class ShowCustomSimplenessControl : BaseUserControl
    {
        #region 私有成员
        /// <summary>
        /// 主工作站通讯对象
        /// </summary>
        UiServerTcpCommunication m_tcpCom;
        /// <summary>
        /// 存储map图元单元的唯一Key和网络ID表示对应的Map表示关系
        /// </summary>
        Dictionary<UiMJobjectKey, List<string>> m_DicCellCorrespondence;
        /// <summary>
        /// 显示Map的对象标识
        /// </summary>
        UiObjectIdentity m_ObjectIdentity;
        /// <summary>
        /// 存储所有地图中图元对象
        /// </summary>
        Dictionary<string, List<MapItem>> m_dicKeyMapItems = new Dictionary<string, List<MapItem>>();

        /// <summary>
        /// 当前对象是否已关闭
        /// </summary>
        bool m_isClose = false;

        /// <summary>
        /// 简易画面主控件的父控件
        /// </summary>
        UserControl m_parentControl;

        #endregion
        #region 依赖属性

        /// <summary>
        /// Defaults to Collapsed, so the resize grip bound to it in the default constructor stays
        /// hidden until the host sets it to Visible.
        /// </summary>
        public static readonly DependencyProperty ResizeVisibilityProperty =
                    DependencyProperty.Register(
                    "ResizeVisibility",
                     typeof(System.Windows.Visibility),
                     typeof(ShowCustomSimplenessControl),
                     new PropertyMetadata(System.Windows.Visibility.Collapsed));

        /// <summary>
        /// 如果存在控件操作区域的虚拟窗口，则设置其虚拟窗口控件区域的可见性
        /// </summary>
        public System.Windows.Visibility ResizeVisibility
        {
            get { return (System.Windows.Visibility)GetValue(ResizeVisibilityProperty); }
            set { SetValue(ResizeVisibilityProperty, value); }
        }

        
        #endregion

        /// <summary>
        /// Set only by LoadCellExtData, and only when the data version is above Base; otherwise it
        /// keeps the enum's default value.
        /// </summary>
        private CustomSimpleWinModel m_showModle;
        public CustomSimpleWinModel ShowModle
        {
            get { return m_showModle; }
        }

        /// <summary>
        ///  启动对应画面对像
        /// </summary>
        /// <param name="com"></param>
        /// <param name="classId">网络对像调用的ClassId</param>
        /// <param name="id">对应实例编号</param>
        /// <param name="simpleFileObject">对应当前是显示的简易画面文件编号</param>
        /// <param name="parentControl">简易画面视图的父控件</param>
        public ShowCustomSimplenessControl(UiServerTcpCommunication com, UiClassID classId, int id, int simpleFileObject, UserControl parentControl) : this()
        {
            m_tcpCom = com;
            m_simpleFileObject = simpleFileObject;
            // The handler stays attached until the host window's Closed event removes it in
            // ShowCustomSimplenessControl_Closed.
            com.MessageBagReceived += new EventHandler<MessageBagEventArgs>(com_MessageBagReceived);
            m_ObjectIdentity = new UiObjectIdentity(){ClassId = classId, Id = id};
            m_parentControl = parentControl;
            // Data loading waits for Loaded, because the window lookup and the layout sizes it
            // needs exist only once the control is in a tree.
            Loaded += new RoutedEventHandler(ShowCustomSimplenessControl_Loaded);
        }

        void ShowCustomSimplenessControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself, so moving the control to another parent later does not
            // load the template again or hook Closed twice.
            Loaded -= new RoutedEventHandler(ShowCustomSimplenessControl_Loaded);
            LoadSimpleFileObjectData(m_simpleFileObject);

            // Walks logical parents up to the nearest Window; if none is found, nothing
            // unsubscribes the message handler.
            FrameworkElement parent = this.Parent as FrameworkElement;
            while (parent != null)
            {
                if (parent is Window)
                {
                    (parent as Window).Closed += new EventHandler(ShowCustomSimplenessControl_Closed);
                    break;
                }
                parent = parent.Parent as FrameworkElement;
            }
        }

        void ShowCustomSimplenessControl_Closed(object sender, EventArgs e)
        {
            // Set before unsubscribing, so a load chain that is still running sees the flag on its
            // next step and stops.
            m_isClose = true;
            m_tcpCom.MessageBagReceived -= new EventHandler<MessageBagEventArgs>(com_MessageBagReceived);
        }

        /// <summary>
        /// 显示自定义简易画面控件
        /// </summary>
        public ShowCustomSimplenessControl()
        {
            InitializeComponent();
            // Makes the resize grip follow the ResizeVisibility dependency property.
            GridZoom.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("ResizeVisibility") { Source = this });
        }

        /// <summary>
        /// 获取父窗口
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private Window GetParentWindow(FrameworkElement element)
        {
            // Uses logical parents only and returns null when no Window is an ancestor; the resize
            // handlers and window sizing then do nothing.
            FrameworkElement parent = element.Parent as FrameworkElement;
            while (parent != null)
            {
                if (parent is Window)
                {
                    break;
                }
                parent = parent.Parent as FrameworkElement;
            }
            return parent as Window;
        }

        /// <summary>
        /// 获取背景图片纵横比
        /// </summary>
        /// <returns></returns>
        private double GetBackImageAspectRatio()
        {
            // NaN is the "no ratio" value; callers skip aspect correction when they get it.
            var mapItem = this.panelControl.MapControl.UiMapCanvas.BackImage;
            if(mapItem == null)
            {
                return Double.NaN;
            }
            var width = mapItem.ActualWidth;
            var height = mapItem.ActualHeight;
            // A zero size is possible before the first layout pass, which is why the loader calls
            // UpdateLayout before the window is sized.
            if (width <= 0 || height <= 0)
            {
                return Double.NaN;
            }
            // For example, an 800×400 background gives 2.0.
            return width / height;
        }

        /// <summary>
        /// 改变主窗口大小及位置
        /// </summary>
        private void ChanageWindowSizeAndPosition()
        {
            Window parentWin = this.GetParentWindow(this);
            if (parentWin != null)
            {
                // Full mode, or no parent control, sizes the window from the screen; otherwise the
                // window is laid over the parent control.
                if (ShowModle == CustomSimpleWinModel.Full || m_parentControl == null)
                {
                    //获取显示器的物理分辨率
                    double deviceWidth = SystemParameters.PrimaryScreenWidth;
                    double deviceHeight = SystemParameters.PrimaryScreenHeight;
                    // A fallback size, used when ShareScreenRatio gives no positive fraction.
                    double width = 700;
                    double height = 600;
                    //根据共享比例修改整个视窗的大小
                    if (ShareScreenRatio.Width > 0)
                    {
                        width = deviceWidth * ShareScreenRatio.Width;
                    }
                    if (ShareScreenRatio.Height > 0)
                    {
                        height = deviceHeight * ShareScreenRatio.Height;
                    }
                    //根据mapControl的长宽比保持长宽比不变
                    double backImageAspectRatio = GetBackImageAspectRatio();
                    // Only grows a dimension, never shrinks one. With a 1920×1080 screen and a
                    // ratio of (0.5, 0.5), the size is 960×540 (ratio 1.78); for a background
                    // ratio of 2.0, the width becomes 540×2 = 1080, so the window is 1080×540 with
                    // Left = 420 and Top = 270.
                    if (!Double.IsNaN(backImageAspectRatio))
                    {
                        double aspectRatio = width / height;
                        if (aspectRatio < backImageAspectRatio)
                        {
                            width = height * backImageAspectRatio;
                        }
                        else
                        {
                            height = width / backImageAspectRatio;
                        }
                    }
                    parentWin.Left = (deviceWidth - width) / 2;
                    parentWin.Top = (deviceHeight - height) / 2;
                    parentWin.Width = width;
                    parentWin.Height = height;
                }
                else
                {
                    //获取当前WPF当前的DpiX和DpiY
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                    // PointToScreen below returns device pixels, while Window.Top and Left are in
                    // 96-DPI units, so these system DPI values drive the conversion.
                    var nDpiX = g.DpiX;
                    var nDpiY = g.DpiY;
                    g.Dispose();
                    // Returns the nearest Viewbox ancestor of the parent control, or the control
                    // itself if there is none.
                    FrameworkElement parentActualSize = GetParentActualSize(m_parentControl);
                    if (parentActualSize is Viewbox)
                    {
                        FrameworkElement childControl = (parentActualSize as Viewbox).Child as FrameworkElement;
                        double nScaleWidth = 0;
                        double nScaleHeight = 0;
                        if (childControl != null)
                        {
                            // The Viewbox scale is its rendered size over its child's layout size;
                            // for example, a 1200-wide Viewbox over a 600-wide child doubles the
                            // parent control's width.
                            nScaleWidth = parentActualSize.ActualWidth / childControl.ActualWidth;
                            nScaleHeight = parentActualSize.ActualHeight / childControl.ActualHeight;
                        }
                        parentWin.Height = m_parentControl.ActualHeight * nScaleHeight;
                        parentWin.Width = m_parentControl.ActualWidth * nScaleWidth;
                    }
                    else
                    {
                        parentWin.Height = parentActualSize.ActualHeight;
                        parentWin.Width = parentActualSize.ActualWidth;
                    }

                    // The parent's top-left corner in screen pixels is divided by DPI/96; at 144
                    // DPI, a screen X of 300 becomes Left = 200.
                    var nPoint = m_parentControl.PointToScreen(new Point(0, 0));
                    parentWin.Top = (nPoint.Y * 96) / nDpiX;
                    parentWin.Left = (nPoint.X * 96) / nDpiY;
                }
                parentWin.Show();
            }
        }

        /// <summary>
        /// Climbs the visual tree, falling back to the logical Parent where there is no visual
        /// parent, and returns the first Viewbox found; if none is found, it returns the control
        /// passed in.
        /// </summary>
        public FrameworkElement GetParentActualSize(FrameworkElement control)
        {
            FrameworkElement returnValue = control;
            FrameworkElement parent = VisualTreeHelper.GetParent(returnValue) as FrameworkElement;

            while (parent != null)
            {
                if (parent is Viewbox)
                {
                    return parent;
                }
                FrameworkElement temp = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                // The logical fallback lets the walk cross points where the visual tree breaks
                // off, such as popups or detached content.
                if (temp == null)
                {
                    parent = parent.Parent as FrameworkElement;
                }
                else
                {
                    parent = temp;
                }
            }

            return returnValue;
        }


        /// <summary>
        /// 外部添加的用于显示的图元
        /// </summary>
        /// <param name="bytes"></param>
        public MapItem AddMapItem(byte[] bytes)
        {
            // Adds the item to the same canvas, with no header bytes, exactly as LoadData does for
            // ornaments.
            return this.panelControl.MapControl.UiMapCanvas.LoadData(null, bytes);
        }

#region 数据处理
        /// <summary>
        /// 设备点数据改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void com_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            // Handles only value reports whose payload has at least three entries; the third entry
            // is the list of changed device points.
            if (e.MessageBag.CmdID == UiMessageCmd.SubObjectsValueReport && (e.MessageBag.MessageData as IList).Count > 2)
            {
                List<UiObjectIdentity> listKey = new List<UiObjectIdentity>();
                List<WelneTro.UiMessageDeviceStruct.DevicePoint> subobjectKeys = (e.MessageBag.MessageData as IList)[2] as List<WelneTro.UiMessageDeviceStruct.DevicePoint>;
                foreach (WelneTro.UiMessageDeviceStruct.DevicePoint subobjectkey in subobjectKeys)
                {
                    try
                    {
                        // Only points whose DeviceIndex, as a string, is already a key of a loaded
                        // cell are requested; an error on any single point is swallowed so the
                        // remaining points are still checked.
                        if (m_dicKeyMapItems.ContainsKey(subobjectkey.DeviceIndex.ToString()))
                        {
                            listKey.Add(new UiObjectIdentity() { ClassId = subobjectkey.DeviceType, Id = subobjectkey.ID });
                        }
                    }
                    catch (Exception) { }
                }
                // Fetches the full point objects through the name-object manager, which may serve
                // them from its cache or file and keeps them there.
                UiNameObjectInfoManager.GetNameObjectInfoManager().GetMultiNameObject<UiDevicePoint>(m_tcpCom, m_tcpCom.TopLevelServerNO, listKey, (subobjectdata) =>
                {
                    // Points belonging to another parent device are ignored; each matching point's
                    // ValueString is pushed into every cell registered under its Index.
                    if (subobjectdata != null && subobjectdata.ParentDeviceID == m_ObjectIdentity.Id)
                    {
                        List<MapItem> items;
                        if (m_dicKeyMapItems.TryGetValue(subobjectdata.Index.ToString(), out items))
                        {
                            foreach (MapItem item in items)
                            {
                                item.SetObject(subobjectdata.ValueString);
                            }
                        }
                    }
                }, UiObjectSaveMode.DataCurrentCacheAndFile, null);
            }
        }

        /// <summary>
        /// 显示的简易画面编号
        /// </summary>
        private int m_simpleFileObject;
        /// <summary>
        /// Load 简易画面文件对象
        /// </summary>
        /// <param name="id"></param>
        private void LoadSimpleFileObjectData(int id)
        {
            // Runs once per load; all canvas work happens inside the callback, after the template
            // object arrives.
            UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiSimpleMapTemplateFileObject>(m_tcpCom, m_tcpCom.TopLevelServerNO, UiClassID.SimpleMapTemplateFileObject, id,
                        (objectdata) =>
                        {
                            if (objectdata != null)
                            {
                                //------------------加载Cell数据文件-------------------------
                                Dictionary<UiMJobjectKey, List<byte[]>> dicBytes = new Dictionary<UiMJobjectKey, List<byte[]>>();
                                // Maps each custom cell file's identity to its list of placement
                                // records; each record later becomes one map item.
                                objectdata.GetAllMapCustomCellInfo(ref dicBytes);
                                //------------------加载背景图片数据------------------------
                                List<byte[]> bytes = new List<byte[]>();
                                objectdata.GetOrnamentCell(ref bytes);
                                //加载背景图
                                MapItemImage imageback = panelControl.MapControl.UiMapCanvas.LoadBackImage(objectdata.DefalutIamgeBytes);
                                if (imageback != null)
                                {
                                    panelControl.Width = imageback.Width;
                                    panelControl.Height = imageback.Height;
                                    this.UpdateLayout();
                                }
                                panelControl.MapControl.AutoSize();
                                //装载装饰对象
                                foreach (byte[] bt in bytes)
                                {
                                    LoadData(bt);
                                }
                                //修改窗口大小||用于需要
                                ChanageWindowSizeAndPosition();

                                //------------------加载简易画面数数据-----------------------
                                int index = 0;
                                // Cells are loaded strictly one after another: each LoadCellData
                                // call is given this action, which advances to the next dictionary
                                // entry. With entries A (2 records) and B (1 record), the order is
                                // A[0], A[1], B[0], and then the chain ends.
                                var listkeyvalue = dicBytes.ToList();
                                if (listkeyvalue.Count > index)
                                {
                                    var keyvalue = listkeyvalue[index];
                                    Action action = null;
                                    // The action refers to itself through the variable, so it must
                                    // be declared as null first; it checks m_isClose before
                                    // starting each next cell.
                                    action = () =>
                                        {
                                            index++;
                                            if (listkeyvalue.Count > index && !m_isClose)
                                            {
                                                keyvalue = listkeyvalue[index];
                                                LoadCellData(keyvalue.Key.ClassID, keyvalue.Key.ID, keyvalue.Value, action);
                                            }
                                        };
                                    LoadCellData(keyvalue.Key.ClassID, keyvalue.Key.ID, keyvalue.Value, action);
                                }
                            }
                        }, UiObjectSaveMode.DataCurrentCacheAndFile, false);
        }

        /// <summary>
        /// 加载单个Cell的数据
        /// </summary>
        /// <param name="classid"></param>
        /// <param name="id"></param>
        private void LoadCellData(int classid, int id, List<byte[]> bytes, Action next)
        {
            // The cell file object is fetched by the class and id from the template; if it does
            // not arrive, the chain skips to the next cell so the rest still loads.
            UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiMapCustomCellFileObject>(m_tcpCom, m_tcpCom.TopLevelServerNO, (UiClassID)classid, id,
                        (subobjectdata) =>
                        {
                            if (subobjectdata != null)
                            {
                                List<string> strkeys = null;
                                // One file's data is reused for every placement of this cell, and
                                // each placement builds a new map item from it.
                                byte[] datas = subobjectdata.GetFileData();
                                UiMJobjectKey mjkey = new UiMJobjectKey() { ClassID = (int)subobjectdata.ObjectClassId, ID = subobjectdata.Id, ServerNO = subobjectdata.ServerNO.Value };
                                List<byte[]> databytes = bytes;
                                // The correspondence key includes ServerNO, so a match needs the
                                // file object's server number as well as its class and id.
                                if (this.m_DicCellCorrespondence != null)
                                {
                                    this.m_DicCellCorrespondence.TryGetValue(mjkey, out strkeys);
                                }
                                int index = 0;
                                Action subnext = null;
                                // Walks this cell's placement records one at a time; after the
                                // last one, or once the window has closed, control returns to the
                                // outer chain through next.
                                subnext = () =>
                                    {
                                        index++;
                                        if (databytes.Count > index && !m_isClose)
                                        {
                                            LoadDevicePointData(datas, mjkey, strkeys, databytes[index], index, subnext);
                                        }
                                        else
                                        {
                                            if (next != null)
                                            {
                                                next.Invoke();
                                            }
                                        }
                                    };
                                // Starts with the first placement record.
                                LoadDevicePointData(datas, mjkey, strkeys, databytes[index], index, subnext);
                            }
                            else
                            {
                                if (next != null)
                                {
                                    next.Invoke();
                                }
                            }
                        }, UiObjectSaveMode.DataCurrentCacheAndFile, false);
        }

        /// <summary>
        /// 加载自定义图元数据
        /// </summary>
        /// <param name="datas">图元数据</param>
        /// <param name="mjkey">map图元保存编号</param>
        /// <param name="strkeys">map图元和网络ID对应关系</param>
        /// <param name="bytes">设备点类型及ID数据</param>
        /// <param name="index">当前加载到Map的图元的索引</param>
        private void LoadDevicePointData(byte[] datas, UiMJobjectKey mjkey, List<string> strkeys, byte[] bytes, int index, Action next)
        {
            // Builds a new item from the cell file and tags it with the cell's identity through
            // MarkData.
            MapItem mapitem = LoadCell(datas);
            mapitem.MarkData = mjkey;
            // Applies this placement's position, size and optional text style.
            BytesToUnSetData(mapitem, bytes);
            if (strkeys != null)
            {
                // The key is picked by the placement's position in the record list, matching the
                // order written in the correspondence data.
                mapitem.Key = strkeys[index];
                List<MapItem> items;
                if (!m_dicKeyMapItems.TryGetValue(mapitem.Key, out items))
                {
                    items = new List<MapItem>();
                }
                items.Add(mapitem);
                // Removing and adding the key again stores the possibly new list; an existing list
                // has already been appended in place.
                m_dicKeyMapItems.Remove(mapitem.Key);
                m_dicKeyMapItems.Add(mapitem.Key, items);
                int devicepointid;
                // Only numeric keys are treated as device point ids and queried; other keys just
                // register the item for later reports.
                if(int.TryParse(mapitem.Key, out devicepointid))
                {
                    UiMessageBag msg = new UiMessageBag(UiMessageCmd.LoadSubObjectToStandardValue, m_tcpCom.TopLevelServerNO, MsgProperty.Fast, false);
                    msg.MessageData.Add(m_ObjectIdentity.Id);
                    msg.MessageData.Add(devicepointid);
                    // The next placement loads only after this reply arrives, so at most one value
                    // request is outstanding during loading.
                    m_tcpCom.SendMessageBag(msg, (com, responseMsg, requestMsg) =>
                    {
                        // A successful reply with five fields carries the current value in its
                        // last field, which is shown as text; other replies leave the item
                        // unchanged.
                        if (responseMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(responseMsg.Head.ErrorCode) && responseMsg.MessageData.Count == 5)
                        {
                            object obj = responseMsg.MessageData[4];
                            mapitem.SetObject(obj.ToString());
                        }
                        // Next runs even when the request fails, so one bad reply does not stall
                        // the chain.
                        if (next != null)
                        {
                            next.Invoke();
                        }
                    });
                    return;
                }
                else
                {
                    if (next != null)
                    {
                        next.Invoke();
                    }
                }
            }
            else
            {
                if (next != null)
                {
                    next.Invoke();
                }
            }
        }
        /// <summary>
        /// 返回加载简易画面中文件块里面的扩展数据信息，主要返回对应关系数据
        /// </summary>
        /// <param name="bytes"></param>
        public void LoadCellExtData(byte[] bytes)
        {
            int index = 0;
            // Layout: int32 version, an int32 that is read past, then an int32 entry count.
            CustomSimplenessVersion version = (CustomSimplenessVersion)BitConverter.ToInt32(bytes, index);
            index += sizeof(Int32);
            int ext = BitConverter.ToInt32(bytes, index);
            index += sizeof(Int32);
            // Replaces any earlier map on each call; a duplicate key in the data makes
            // Dictionary.Add throw.
            m_DicCellCorrespondence = new Dictionary<UiMJobjectKey, List<string>>();
            int NameCount = BitConverter.ToInt32(bytes, index);
            index += 4;
            // Each entry is three int32 values (ClassID, ID, ServerNO), an int32 string count, and
            // length-prefixed strings. For example, one entry with the strings "12" and "7" takes
            // 12 + 4 + (4+2) + (4+1) = 27 bytes after the 12-byte header.
            for (int i = 0; i < NameCount; i++)
            {
                UiMJobjectKey mJobjectKey = new UiMJobjectKey();
                List<string> strList = new List<string>();
                mJobjectKey.ClassID = BitConverter.ToInt32(bytes, index);
                index += sizeof(Int32);
                mJobjectKey.ID = BitConverter.ToInt32(bytes, index);
                index += sizeof(Int32);
                mJobjectKey.ServerNO = BitConverter.ToInt32(bytes, index);
                index += sizeof(Int32);
                int count = BitConverter.ToInt32(bytes, index);
                index += sizeof(Int32);
                for (int j = 0; j < count; j++)
                {
                    int length = BitConverter.ToInt32(bytes, index);
                    index += sizeof(Int32);
                    // Each length is a byte count decoded with the system default code page, so
                    // the data must use that same encoding.
                    string str = Encoding.Default.GetString(bytes, index, length);
                    strList.Add(str);
                    index += length;
                }
                m_DicCellCorrespondence.Add(mJobjectKey, strList);
            }
            // Newer versions append fields in order: the window mode after Base, then two double
            // screen ratios after AddSizeRatio; older data leaves both values as they were.
            if (version > CustomSimplenessVersion.Base)
            {
                m_showModle = (CustomSimpleWinModel)BitConverter.ToInt32(bytes, index);
                index += sizeof(Int32);
            }
            if(version > CustomSimplenessVersion.AddSizeRatio )
            {
                double xRatio = BitConverter.ToDouble(bytes, index);
                index += sizeof(double);
                double yRatio = BitConverter.ToDouble(bytes, index);
                index += sizeof(double);
                ShareScreenRatio = new Size(xRatio, yRatio);
            }
        }

#region 移到Map里处理

        /// <summary>
        /// 加载对象并显示
        /// </summary>
        /// <param name="bytes"></param>
        private MapItem LoadData(byte[] bytes)
        {
            // No header bytes are passed, unlike the cell records in LoadCell, which pass their
            // 20-byte header.
            MapItem Item = this.panelControl.MapControl.UiMapCanvas.LoadData(null, bytes);
  
            return Item;
        }

        /// <summary>
        /// byte数组，自定义图元有关类型
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private MapCustomizeBaseCell LoadCell(byte[] bytes)
        {
            MapCustomizeBaseCell baseCell = null;
            int index = 0;
            // Header: int64 total length, int32 record count, int64 length of a block that is
            // skipped whole.
            long fileLen = BitConverter.ToInt64(bytes, 0);
            index += 8;
            int baseCelCount = BitConverter.ToInt32(bytes, index);        //基本图元个数 
            index += 4;
            int iCurrnetLocation = 0;                                //指向存放基本图元的位置           
            int temp = (int)BitConverter.ToInt64(bytes, index);           //文件长度
            index += 8;
            index += temp;

            //自定义图元数据
            for (int i = 0; i < baseCelCount / 2; i++)
            {
                // The loop runs baseCelCount / 2 times, so a count of 5 loads 2 records. Each
                // record is a fixed 20-byte header followed by DateLength data bytes.
                int baseCelSize = Marshal.SizeOf(typeof(GraphicItem));
                byte[] src = new byte[baseCelSize];
                // Record i's header sits after i headers and all earlier data blocks. If the
                // header ends at offset S, record 0's data starts at S+20, and record 1's header
                // starts at S+20+L0.
                Array.Copy(bytes, index + i * 20 + iCurrnetLocation, src, 0, baseCelSize);
                GraphicItem item = new GraphicItem(src);
                int dataOffset = index + (i + 1) * 20 + iCurrnetLocation;
                // Rejects negative lengths and data that would run past the array, before anything
                // is copied.
                if (item.DateLength < 0 || dataOffset < 0 || dataOffset > bytes.Length || item.DateLength > bytes.Length - dataOffset)
                {
                    throw new ArgumentOutOfRangeException("bytes");
                }
                byte[] gmdata = new byte[item.DateLength];
                Array.Copy(bytes, dataOffset, gmdata, 0, item.DateLength);

                // Every record is added to the canvas; only the last one that is a
                // MapCustomizeBaseCell is returned.
                MapItem itemMap = panelControl.MapControl.UiMapCanvas.LoadData(src, gmdata);
                itemMap.IndexID = 0;
                itemMap.IsChange = true;
                if (itemMap is MapCustomizeBaseCell)
                {
                    baseCell = (MapCustomizeBaseCell)itemMap;
                }
                iCurrnetLocation += item.DateLength;
            }
            // Resets the returned cell to the origin; its real position comes from
            // BytesToUnSetData afterwards.
            baseCell.SetPoint(new Point(0, 0), true);
            return baseCell;
        }
        /// <summary>
        /// 加载非二进制数据
        /// </summary>
        /// <param name="bytes"></param>
        private void BytesToUnSetData(MapItem baseCell, byte[] bytes)
        {
            int index = 0;
            // Layout: four doubles (X, Y, width, height) in bytes 0–31, a bool byte at 32, then
            // optional custom data.
            double pointX = BitConverter.ToDouble(bytes, index);
            index += 8;
            double pointY = BitConverter.ToDouble(bytes, index);
            index += 8;
            double width = BitConverter.ToDouble(bytes, index);
            index += 8;
            double height = BitConverter.ToDouble(bytes, index);
            index += 8;
            // The item becomes the canvas selection before it is moved and resized.
            panelControl.MapControl.UiMapCanvas.SelectItem = baseCell;
            baseCell.SetPoint(new Point(pointX, pointY), false);
            baseCell.SetSize(new Size(width, height), true);
            // Style data is read only when the flag is set and the item is a custom cell;
            // otherwise the rest of the array is ignored.
            bool isCustomCell = BitConverter.ToBoolean(bytes, index);
            index++;
            MapCustomizeBaseCell custommapCell = baseCell as MapCustomizeBaseCell;
            if (isCustomCell && custommapCell != null)
            {
                CellDataType celType = (CellDataType)BitConverter.ToInt32(bytes, index);
                index = index + 4;
                // A text cell's data follows in order: a length-prefixed font name, A R G B bytes,
                // int32 font size, int32 value precision, a length-prefixed unit, and two doubles
                // for the text's start offsets.
                if (celType == CellDataType.TextCell)
                {
                    int fontLength = BitConverter.ToInt32(bytes, index);
                    index += 4;
                    custommapCell.DefaultCell.FontStyle.Fontfamily = Encoding.Default.GetString(bytes, index, fontLength);
                    index = index + fontLength;
                    byte A = bytes[index++];
                    byte R = bytes[index++];
                    byte G = bytes[index++];
                    byte B = bytes[index++];

                    custommapCell.DefaultCell.FontStyle.FontColor.Color = new System.Windows.Media.Color() { A = A, R = R, G = G, B = B };
                    custommapCell.DefaultCell.FontStyle.FontSize = BitConverter.ToInt32(bytes, index);
                    index = index + sizeof(Int32);
                    custommapCell.DefaultCell.ValueAccuracy = BitConverter.ToInt32(bytes, index);
                    index = index + sizeof(Int32);
                    int valueUnitLength = BitConverter.ToInt32(bytes, index);
                    index += 4;
                    custommapCell.DefaultCell.ValueUnit = Encoding.Default.GetString(bytes, index, valueUnitLength);
                    index = index + valueUnitLength;
                    custommapCell.StartLeft = BitConverter.ToDouble(bytes, index);
                    index += 8;
                    custommapCell.StartTop = BitConverter.ToDouble(bytes, index);
                    index += 8;
              }

            }
        }

#endregion

        #endregion
        /// <summary>
        /// 共享屏幕大小的比例
        /// </summary>
        public Size ShareScreenRatio
        {
            get;
            set;
        }

        /// <summary>
        /// 按下处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridZoom_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Records where the drag starts and the window's size at that moment; moves are
            // measured against these values.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Window win = GetParentWindow(this);
                if (win == null)
                {
                    return;
                }
                m_StartPoint = Mouse.GetPosition(null);
                m_StartSize = win.RenderSize;
                // Capturing the mouse keeps move events coming to the grip even when the pointer
                // leaves it during the drag.
                GridZoom.CaptureMouse();
            }
        }
        

        





        /// <summary>
        /// Drag origin and the window's starting size, set on mouse down and read on every move.
        /// </summary>
        Point m_StartPoint;
        Size m_StartSize;
        /// <summary>
        /// 处理改变窗口大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridZoom_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && GridZoom.IsMouseCaptured)
            {
                // The offset is always taken from the original press point, not the last move, so
                // the size follows the pointer without drift.
                Point point = Mouse.GetPosition(null);
                double X = point.X - m_StartPoint.X;
                double Y = point.Y - m_StartPoint.Y;
                if (X != 0 || Y != 0)
                {
                    Window win = GetParentWindow(this);
                    if (win == null)
                    {
                        return;
                    }
                    //根据背景图比例动态改变宽度高度
                    double backImageAspectRatio = GetBackImageAspectRatio();
                    if (!Double.IsNaN(backImageAspectRatio))
                    {
                        // Scales one axis of the offset to keep the background's ratio. With an
                        // offset of X=100, Y=20 and a ratio of 2.0, 5 is not below 2, so X becomes
                        // 40.
                        double aspectRatio = X / Y;
                        if (aspectRatio < backImageAspectRatio)
                        {
                            Y = X / backImageAspectRatio;
                        }
                        else
                        {
                            X = Y * backImageAspectRatio;
                        }
                    }
                    var width = m_StartSize.Width + X;
                    var height = m_StartSize.Height + Y;
                    // Sizes of 80 by 60 or less are ignored, leaving the window at its last
                    // accepted size.
                    if (width > 80 && height > 60)
                    {
                        win.Width = width;
                        win.Height = height;
                        //共享屏幕大小的比例
                        double devicewidth = SystemParameters.PrimaryScreenWidth;
                        double deviceheight = SystemParameters.PrimaryScreenHeight;
                        // Stored as fractions of the primary screen, in the same form the
                        // full-mode sizing reads; a 960-wide window on a 1920 screen gives 0.5.
                        ShareScreenRatio = new Size(width / devicewidth, height / deviceheight);
                    }
                }


            }
        }


        /// <summary>
        /// 释放处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridZoom_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the left button ends the capture, so later moves no longer resize the
            // window.
            if (e.LeftButton == MouseButtonState.Released)
            {
                GridZoom.ReleaseMouseCapture();
            }
        }
    }

    /// <summary>
    /// Opens an edit dialog for the selected cell of a map table; one shared instance is created on
    /// first use.
    /// </summary>
    public class ManagerMapTableCell
    {
        static ManagerMapTableCell s_ManagerMapTableCell;
        private ManagerMapTableCell()
        { }
        /// <summary>
        /// Creates the instance on the first call and returns the same one after that.
        /// </summary>
        public static ManagerMapTableCell GetSingleObject()
        {
            if (s_ManagerMapTableCell == null)
            {
                s_ManagerMapTableCell = new ManagerMapTableCell();
            }
            return s_ManagerMapTableCell;
        }

        /// <summary>
        /// Does nothing when there is no table or no selection.
        /// </summary>
        public void ShowSetCellContent(MapTable mapTable)
        {

            if (mapTable == null || mapTable.SelectCell == null)
            {
                return;
            }

            // The index is captured before the dialog opens, so the result is written to the cell
            // that was selected when editing started.
            Tuple<int, int> curIndex = mapTable.SelectCell;
            MapTableCell mapTableCell = mapTable.GetCell(mapTable.SelectCell);
            if (mapTableCell == null)
            {
                // An empty cell is edited when the table has none at the selected index; it is
                // stored only if the dialog returns OK.
                mapTableCell = new MapTableCell();
            }
            MapTableCellSetWin win = new MapTableCellSetWin(mapTableCell);
            // The callback runs when the dialog finishes; on OK it writes the edited cell back
            // into the table at the captured index.
            win.ShowDialog((s, args) =>
            {
                if (win.DialogResult == DialogResult.OK)
                {
                    mapTable.SetCell(curIndex, mapTableCell);
                }
            }, false, false);
        }
    }
}
