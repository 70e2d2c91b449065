/*
 * Shows the 2D map of the focused tree node in WPF and keeps its items in step with live server
 * data. Setting FocuseTreeNode picks the node's connection and subscribes for point reports.
 * LoadNameObject then fetches the node's background image and its cell list, and loads each cell
 * from a local cache or one at a time from the server. A final chained pass then fills cell
 * values, alarm states and property values. Afterwards, incoming messages, alarm add and remove
 * events and tree icon changes become GraphicItem string keys, which are pushed into the canvas
 * through SetBindingData, ChangeKeysItem or ChangeItemLabel. Mouse and touch handlers drive one
 * shared tooltip Popup, the context menus, double-click jumps into the tree view and the
 * simple-map windows. The full-screen dialog and the edit window reuse this control and its load
 * chain, and LoadXml and SaveXml persist the display options.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using SyvoRo.Data;
using SyvoRo.Windows.Controls;
using WelneTro.MapCtrl;
using WelneTro.MessageCommonStruct;
using WelneTro.Services;
using WelneTro.Tree;
using WelneTro.TreeView;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageDeviceStruct;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// ShowMapControl.xaml 的交互逻辑
    /// </summary>
    public partial class ShowMapControl : UserControl
    {
        #region 注冊

        /// <summary>
        /// Defaults to false. ShowMapControl_Loaded reads it to add an Edit toolbar button, and
        /// only does so when the connection is a server workstation. UiMapCanvas_MouseDown reads it
        /// on every right click to decide whether an empty spot or a keyless item offers the Edit
        /// menu.
        /// </summary>
        public static readonly DependencyProperty IsShowMapEditMenuProperty =
            DependencyProperty.Register("IsShowMapEditMenu", typeof(bool), typeof(ShowMapControl), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true. It is read only once, in ShowMapControl_Loaded, which then
        /// unsubscribes itself, so changing it after the first Loaded does not add or remove the
        /// full-screen button.
        /// </summary>
        public static readonly DependencyProperty IsShowFullScreenProperty =
            DependencyProperty.Register("IsShowFullScreen", typeof(bool), typeof(ShowMapControl), new UIPropertyMetadata(true));

        #endregion

        #region 私有屬性成員

        /// <summary>
        /// Fixed to "MapConfig.xml" by the constructor. LoadXml and SaveXml combine it with
        /// UiServices.Path.ConfigPath, so both always work on the same file.
        /// </summary>
        private readonly string mConfigFileName;
        /// <summary>
        /// Identity of the map whose cells are being loaded. loadChangeNameObject writes it at the
        /// start of every load, and LoadOnceMapCell sends it with each cell request and compares it
        /// with each response. BatchLoadNameObjectData and loadNameObjectData compare it with the
        /// focused identity to drop steps of a superseded load. Because the field is static, a load
        /// started by any instance of this control overwrites it for all instances.
        /// </summary>
        private static UiObjectIdentity s_NameObject;

        public bool IsShowMapEditMenu
        {
            get { return (bool)GetValue(IsShowMapEditMenuProperty); }
            set { SetValue(IsShowMapEditMenuProperty, value); }
        }

        public bool IsShowFullScreen
        {
            get { return (bool)GetValue(IsShowFullScreenProperty); }
            set { SetValue(IsShowFullScreenProperty, value); }
        }

        /// <summary>
        /// Forwards straight to the toolbox element rather than being a dependency property, so it
        /// can be set from code but cannot be the target of a binding.
        /// </summary>
        public Visibility ToolBarVisibility
        {
            get { return mapToolbox.Visibility; }
            set { mapToolbox.Visibility = value; }
        }

        /// <summary>
        /// Exposes the XAML toolbox, whose DataContext the constructor sets to MapCtrl.
        /// </summary>
        public MapToolbox2D ToolBox
        {
            get { return mapToolbox; }
        }

        /// <summary>
        /// True while the pointer is over the open tooltip popup. UiMapCanvas_CellToopTipEvent
        /// returns early while it is set, so the popup the user is pointing at is not rebuilt or
        /// closed under the pointer. Leaving the popup resets it.
        /// </summary>
        private bool m_IsOnToolTipControl;
        /// <summary>
        /// The map item the current popup content was built for. Reference comparison against each
        /// new tooltip event skips rebuilding for the same item and closes the popup as soon as a
        /// different item is hovered.
        /// </summary>
        private object m_tempHitItem;
        private System.Timers.Timer m_showToolTiptime;
        /// <summary>
        /// Window type passed to BaseMapMenu.GetClassMenu to choose which menu set a map item gets.
        /// UiMapCanvas_MouseDown fills it lazily from the nearest BaseTabWindow ancestor and falls
        /// back to this control's own type. A double click on a map item forces it to this
        /// control's type.
        /// </summary>
        private Type m_ParentType;

        /// <summary>
        /// Keyed by a GraphicItem string key, then by an integer, each entry lists the map items of
        /// a person area. loadOther removes those items from the canvas when a group picture lacks
        /// the requested property. The list is cleared whenever FocuseObjectIdentity is set and on
        /// a double-click jump.
        /// </summary>
        private Dictionary<string, Dictionary<int, List<MapItem>>> m_dicPersonArea = new Dictionary<string, Dictionary<int, List<MapItem>>>();
        /// <summary>
        /// The single popup used for every map tooltip. It opens at the mouse, slid 17 units
        /// upward, and ShowMapDetail or getObjectFullPath replace its Child for each new item.
        /// </summary>
        private Popup m_ToolDescription = new Popup { AllowsTransparency = true, Placement = PlacementMode.Mouse, PopupAnimation = PopupAnimation.Slide, VerticalOffset = -17 };

        /// <summary>
        /// 加载失败的集合
        /// </summary>
        private Dictionary<string, KeyValuePair<byte[], byte[]>> m_DicFailMapItem = new Dictionary<string, KeyValuePair<byte[], byte[]>>();

        /// <summary>
        /// Bytes of Images\DefaultMapBackImage.jpg. loadBackDefaluImage reads the file once and
        /// keeps the bytes. They are also handed to mapToolbox.ExtImage as the fallback image
        /// whenever the zoom panel reports a new size.
        /// </summary>
        private byte[] m_defaultbytes;
        /// <summary>
        /// Rectangle the zoom panel is fitted to. LoadNameObject resets it to Rect.Empty and the
        /// background-loading branches set it to the image size. OnRenderSizeChanged re-fits the
        /// view to it on every resize while it is not empty.
        /// </summary>
        private System.Windows.Rect m_bround = System.Windows.Rect.Empty;
        /// <summary>
        /// Cached cell bytes keyed by MapSimpleData, filled through the out parameter of
        /// CacheMapData.IsBeingCaheData. loadCacheMapCell removes each entry it uses, so what
        /// remains is what the cache still holds unused.
        /// </summary>
        private Dictionary<MapSimpleData, byte[]> m_DicMapCelldata;
        /// <summary>
        /// Top-level server node ID captured at the start of each load. loadCellData uses it for
        /// tree lookups and loadNameObjectData uses it for alarm counts, so both refer to the
        /// server of that load rather than to whatever connection is current when a callback runs.
        /// </summary>
        private int m_topServerId = -1;
        private UiServerTcpCommunication m_TcpCom;
        /// <summary>
        /// Collects the copy of every cell data buffer loadCellData makes during one load. A new
        /// list replaces it each time a load's name object arrives.
        /// </summary>
        List<byte[]> m_TempListByte = new List<byte[]>();
        /// <summary>
        /// Holds the copy of the most recent cell's data. loadCellData allocates a new array on
        /// every call, so the canvas items and m_DicFailMapItem entries made for earlier cells keep
        /// their own buffers.
        /// </summary>
        private byte[] m_TestdataBytes = null;
        private Point m_tooltiptempPoint = new Point();
        /// <summary>
        /// Load generation counter. LoadNameObject increments it only when a loadBackImage callback
        /// is supplied. loadChangeNameObject compares the generation it was started with against
        /// this field, and on a mismatch it finishes the caller's loadEnd and stops.
        /// </summary>
        private int m_LoadIdentity;
        /// <summary>
        /// Class and ID of the object whose map is shown. It names the map in cell requests,
        /// filters incoming object and cell responses, and is passed to the toolbox and to the
        /// simple-map and tree-jump actions.
        /// </summary>
        private UiObjectIdentity m_FocuseObjectIdentity;

        public event Action MapDataChanage;

        /// <summary>
        /// Raised by EditMap_MouseButtonDown after the user confirms setting a background, and only
        /// when the canvas has no real background bytes. With no subscriber, the edit command goes
        /// straight to ShowEditMapWindow, which then reports that loading failed.
        /// </summary>
        public event RoutedEventHandler SetMapBackImage;

        /// <summary>
        /// Connection used for every request this control sends. Setting FocuseTreeNode overwrites
        /// it with the node's main communicator.
        /// </summary>
        public UiServerTcpCommunication TcpCom
        {
            get { return m_TcpCom; }
            set { m_TcpCom = value; }
        }

        /// <summary>
        /// Same value as m_ParentType. Setting it before the first right click skips the ancestor
        /// search in UiMapCanvas_MouseDown.
        /// </summary>
        public Type ParentType
        {
            get { return m_ParentType; }
            set { m_ParentType = value; }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// Device class IDs read from the DeviceType elements of ShowAirControl.xml by
        /// LoadDeviceType. Each call appends to the list without clearing it.
        /// </summary>
        List<int> m_listDevicetypes = new List<int>();
        object lockmsgf00A = new object();
        /// <summary>
        /// Wires the map, zoom panel, canvas, toolbox and popup events, plus the server-manager,
        /// alarm-manager, tree-data and tree-icon events. The service-level subscriptions made here
        /// are removed in parentWin_Closed, which ShowMapControl_Loaded hooks up only when it finds
        /// a parent Window.
        /// </summary>
        public ShowMapControl()
        {
            InitializeComponent();
            mConfigFileName = "MapConfig.xml";
            // The map starts with an empty context menu. UiMapCanvas_MouseDown rebuilds, replaces
            // or removes it on each right click, so what is set here matters only until the first
            // right click.
            MapCtrl.ContextMenu = new ContextMenu();
            MenuItem editmap = new MenuItem { Header = MultiLanguageHelper.GetMultiLanguage("Common.Edit") };
            editmap.Click += EditMap_MouseButtonDown;
            MapCtrl.MouseDown += UiMapCanvas_MouseDown;
            MapCtrl.MouseDoubleClick += mMapCtrl_MouseDoubleClick;
            MapCtrl.PreviewMouseWheel += mMapCtrl_PreviewMouseWheel;
            MapCtrl.ZoomPanel.DisplayPanelSize += ZoomPanel_DisplayPanelSize;
            MapCtrl.UiMapCanvas.LoadMapCurveViewEvent += UiMapCanvas_LoadMapCurveViewEvent;
            MapCtrl.UiMapCanvas.ReLoadDevicePointEvent += UiMapCanvas_ReLoadDevicePointEvent;
            TreeIconsConfigService.TreeDataNodeStatusChanged += TreeIconsConfigService_TreeDataNodeStatusChanged;

            this.MouseMove += new MouseEventHandler(ShowMapControl_MouseMove);

            FrameworkWindowHolder.FrameworkWindow.ServerManager.CommunicationCreated += ServerManager_CommunicationCreated;
            FrameworkWindowHolder.FrameworkWindow.ServerManager.CommunicationRemoved += ServerManager_CommunicationRemoved;
            FrameworkWindowHolder.FrameworkWindow.ServerManager.LoginCompleted += ServerManager_LoginCompleted;
            AlarmService.AlarmManager.AlarmAdded += AlarmManager_AlarmAdded;
            AlarmService.AlarmManager.AlarmRemoved += AlarmManager_AlarmRemoved;
            FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.NodeAdded += TreeData_NodeAdded;
            MouseLeave += ShowMapControl_MouseLeave;
            Loaded += ShowMapControl_Loaded;

            m_ToolDescription.MouseEnter += m_ToolDescription_MouseEnter;
            m_ToolDescription.MouseLeave += m_ToolDescription_MouseLeave;
            MapCtrl.LoadExtImageEvent += mMapCtrl_LoadExtImageEvent;
            // Delay the canvas waits before raising CellToopTipEvent for the item under the
            // pointer.
            MapCtrl.UiMapCanvas.ToolDelayTime = 1000;
            MapCtrl.UiMapCanvas.CellToopTipEvent += UiMapCanvas_CellToopTipEvent;
            mapToolbox.PropertyChanged += mapToolbox_PropertyChanged;
            // Clears this control's own ToolTip; map tooltips appear only through
            // m_ToolDescription.
            ToolTip = null;
            // Toolbox bindings resolve against the map control itself, so toolbox settings such as
            // zoom read and write MapCtrl directly.
            mapToolbox.DataContext = MapCtrl;
            // Touch manipulations implement a double-tap gesture: Started counts taps and
            // Completed acts on the second.
            ManipulationStarted += ShowMapControl_ManipulationStarted;
            ManipulationCompleted += ShowMapControl_ManipulationCompleted;
        }



        #region 定義快速跳轉到別一個界面的手勢

        /// <summary>
        /// State shared by the two manipulation handlers: time and origin of the previous tap, and
        /// how many taps in a row matched.
        /// </summary>
        DateTime m_starttime;
        Point m_startPoint;
        int m_ClikckCount;

        /// <summary>
        /// A tap counts as a repeat when the Seconds component of the time since the previous tap
        /// is at most 1 and its origin lies in the 10×10 square whose top-left corner is the
        /// previous origin. Example: the previous tap was at (100,100) and 1.8 s ago, giving
        /// Seconds 1; a new tap at (105,108) makes the count 2, while one at (95,100) resets it to
        /// 1.
        /// </summary>
        private void ShowMapControl_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            TimeSpan timespan = DateTime.Now - m_starttime;
            System.Windows.Rect rect = new System.Windows.Rect(m_startPoint, new System.Windows.Size(10, 10));
            // The square extends only right and down from the previous point, so a second tap
            // slightly left of or above the first starts a new count.
            if (timespan.Seconds <= 1 && rect.Contains(e.ManipulationOrigin))
            {
                m_ClikckCount++;
            }
            else
            {
                m_ClikckCount = 1;
            }
            m_starttime = DateTime.Now;
            m_startPoint = e.ManipulationOrigin;
        }

        /// <summary>
        /// Acts only when exactly two taps matched. A third quick tap raises the count to 3 and
        /// does nothing. The item under the touch must be bound to an alarm-class-derived object
        /// for its simple view to open.
        /// </summary>
        private void ShowMapControl_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            TimeSpan timespan = DateTime.Now - m_starttime;
            System.Windows.Rect rect = new System.Windows.Rect(m_startPoint, new System.Windows.Size(10, 10));
            if (m_ClikckCount == 2)
            {
                MapItem hitItem = MapCtrl.UiMapCanvas.HitItem;
                if (hitItem != null)
                {
                    GraphicItem graItem = new GraphicItem();
                    graItem.GetStringToStruct(hitItem.Key);
                    if (UiNameObject.IsDerivedFrom((UiClassID)graItem.ChildClassID, UiClassID.CID_UiAlarmClass))
                    {
                        LoadSimpleView(hitItem, new UiObjectIdentity((UiClassID)graItem.ChildClassID, graItem.ChildID));
                    }
                }

            }
        }

        #endregion

        /// <summary>
        /// Any toolbox property change rewrites MapConfig.xml with the current map options. Write
        /// errors are swallowed so the toolbox keeps working.
        /// </summary>
        void mapToolbox_PropertyChanged(object sender, EventArgs e )
        {
            try
            {
                SaveXml();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reload of an existing curve passes isCleanPoint false, so the queried rows are appended
        /// to the series already drawn and then re-sorted, instead of replacing them.
        /// </summary>
        void UiMapCanvas_ReLoadDevicePointEvent(MapCurveView obj)
        {
            if (obj != null)
            {
                LoadCurveViewData(obj, false);
            }
        }


		/// <summary>
		/// Fills a curve view with history for its device points. The view's own key must be a
		/// device point. That point, followed by every point keyed in ValuesAndColor, is resolved
		/// through GetMultiNameObject. For each point the callback sends an SQL query to the
		/// top-level server and adds the returned rows to that point's series.
		/// </summary>
		private void LoadCurveViewData( MapCurveView curveView, bool isCleanPoint = true)
		{
			if (curveView != null)
			{
				GraphicItem graitem = new GraphicItem();
				graitem.GetStringToStruct(curveView.Key);
				if (UiNameObject.IsDerivedFrom((UiClassID)graitem.ChildClassID, UiClassID.CID_UiDevicePoint))
				{
					List<UiObjectIdentityWithServerNO> listnameobject = new List<UiObjectIdentityWithServerNO>();
					// The curve's own point goes first, then each extra series key, all on the
					// top-level server of m_TcpCom.
					listnameobject.Add(new UiObjectIdentityWithServerNO(new UiObjectIdentity((UiClassID)graitem.ChildClassID, graitem.ChildID), m_TcpCom.TopLevelServerNO));
					foreach (KeyValuePair<string, Color> item in curveView.ValuesAndColor)
					{
						graitem = new GraphicItem();
						graitem.GetStringToStruct(item.Key);
						listnameobject.Add(new UiObjectIdentityWithServerNO(new UiObjectIdentity((UiClassID)graitem.ChildClassID, graitem.ChildID), m_TcpCom.TopLevelServerNO));
					}
					UiNameObjectInfoManager.GetNameObjectInfoManager().GetMultiNameObject<UiDevicePoint>(m_TcpCom, listnameobject, delegate (UiDevicePoint devicepoint)
					{
						if (devicepoint != null)
						{
							// Selects the rows of this point, matched by its parent device ID and
							// point index, from TimeLength seconds ago up to now, oldest first.
							// For example TimeLength 3600 gives the last hour. Both bounds are
							// inserted using DateTime's default string form, so the server must
							// accept the current culture's date format.
							string sqlSelectData = $"  select nDeviceID, nIndex,value,date from pointValue where    date between '{DateTime.Now.AddSeconds(curveView.TimeLength * -1)}' and '{DateTime.Now}' and nDeviceID = ({devicepoint.ParentDeviceID}) and nIndex={devicepoint.Index} order by Date ";
							UiMessageBag msg = new UiMessageBag(UiMessageType.SQLQueryCommand, m_TcpCom.TopLevelServerNO, MsgProperty.None, false);
							msg.MessageData.Add(sqlSelectData);
							new SortedDictionary<DateTime, double>();
							if (m_TcpCom != null)
							{
								m_TcpCom.SendMessageBag(msg, delegate (UiServerTcpCommunication comm, UiMessageBag msgRnd, UiMessageBag msgRst)
								{
									if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode))
									{
										// The query result is expected as a DataTable at
										// MessageData index 3. Its columns are read by position: 0
										// is the device ID, 2 the value and 3 the date.
										DataTable recordSet = msgRnd.MessageData[3] as DataTable;
										if (recordSet != null)
										{
											// graitem is the variable captured from the outer
											// method. It is rebuilt from the responding point
											// right before use, so the series key matches this
											// point and not the last key decoded earlier.
											graitem = new GraphicItem();
											graitem.ChildClassID = (int)devicepoint.ObjectClassId;
											graitem.ChildID = devicepoint.Id;
											// A full load clears this point's series first. The
											// reload path keeps the existing points and adds the
											// new rows to them.
											if (isCleanPoint)
											{
												curveView.CleanPoint(graitem.GetStringKey());
											}
											if (recordSet.Rows.Count != 0)
											{
												foreach (DataRow row in recordSet.Rows)
												{
													DateTime date = Convert.ToDateTime(row[3]);
													// The value is parsed from its string form with the
													// current culture, so a decimal separator that
													// differs from the server's makes Parse throw inside
													// this callback.
													double data = double.Parse(row[2].ToString());
													int deviceId = Convert.ToInt32(row[0]);
													curveView.AddPointInfo(graitem.GetStringKey(), date, data);
												}

											}
											// Sorting once after all rows are added keeps each
											// series in time order even when rows are appended to
											// points that were already there.
											curveView.SortAllDevicePointValueData();
										}
									}
								});
							}
						}
					});
				}
			}
		}




        /// <summary>
        /// 画折线的加载数据统计
        /// </summary>
        /// <param name="curveView"></param>
        /// <param name="graphicItem"></param>
        void UiMapCanvas_LoadMapCurveViewEvent(MapCurveView curveView, GraphicItem graphicItem)
        {
            // The initial load always clears the series before filling it, through the default
            // isCleanPoint of true.
            if (curveView != null)
            {
                LoadCurveViewData(curveView);
            }
        }

        /// <summary>
        /// 显示提示功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiMapCanvas_CellToopTipEvent(object sender, MapToolTipEventArgs e)
        {
            // Decides whether and what to show in the shared popup. It records the pointer
            // position for MouseMove, honours IsShowToolTips and stays idle while the pointer is
            // on the popup. It opens the popup only when no context menu is open, and skips work
            // when the same item is already shown in the desired state. The content then depends
            // on the item kind: auto-arranged images, ordinary bound items, or customized cells
            // and pie pieces.
            if (e.EventSourse == null)
            {
                return;
            }
            // Recorded before the IsShowToolTips test so that ShowMapControl_MouseMove always
            // measures movement from the latest tooltip event, even when tooltips are switched
            // off.
            m_tooltiptempPoint = System.Windows.Input.Mouse.GetPosition(this);
            if (!MapCtrl.IsShowToolTips)
            {
                return;
            }

            if (m_IsOnToolTipControl)
            {
                return;
            }

            // isopen is the state the popup should end up in. With the context menu open it
            // becomes false, so the detail content is still built but the popup stays closed
            // instead of covering the menu.
            bool isopen = true;
            if (MapCtrl.ContextMenu != null)
            {
                isopen = !MapCtrl.ContextMenu.IsOpen;
            }
            // Same item and popup already in the wanted state: rebuilding the content would only
            // make it flicker.
            if (m_ToolDescription.IsOpen == isopen && e.EventSourse != null && m_tempHitItem == e.EventSourse)
            {
                return;
            }

            // A different item closes the old popup first, so its content never shows next to the
            // new item.
            if (m_tempHitItem != e.EventSourse)
            {
                m_ToolDescription.IsOpen = false;

            }
            m_tempHitItem = e.EventSourse;


            if (e.EventSourse != null)
            {
                GraphicItem graitem = new GraphicItem();
                graitem.GetStringToStruct(e.EventSourse.Key);

                // Items whose key holds no object binding get no tooltip.
                if (graitem.IsDefault())
                {
                    return;
                }

                // An image inside an auto-arrangement item has no node of its own. The parent's
                // key finds the tree node, and the tooltip path becomes that node's FullPath, "/",
                // and the image's description.
                if (e.EventSourse is MapItemImage && ((MapItemImage)e.EventSourse).Parent is MapAutoArrangementItem)
                {
                    MapAutoArrangementItem arrangementitem = (MapAutoArrangementItem)((MapItemImage)e.EventSourse).Parent;
                    graitem.GetStringToStruct(arrangementitem.Key);
                    UiTreeDataNode parentnode = this.FocuseTreeNode.Tree.GetNode(this.FocuseTreeNode.TopLevelServerNodeID, (UiClassID)graitem.ChildClassID, graitem.ChildID);
                    if (parentnode != null)
                    {
                        string desc = parentnode.FullPath + "/" + e.EventSourse.Description;
                        ShowMapDetail(m_ToolDescription, e.EventSourse.Description, desc, isopen);
                    }
                }
                else if (!(e.EventSourse is MapCustomizeCell) && !(e.EventSourse is MapCustomizeBaseCell) && !(e.EventSourse is PiePiece))
                {
                    if (FocuseTreeNode != null)
                    {
                        if (FocuseTreeNode.Tree == null)
                        {
                            return;
                        }
                        UiTreeDataNode node = this.FocuseTreeNode.Tree.GetNode(this.FocuseTreeNode.TopLevelServerNodeID, (UiClassID)graitem.ChildClassID, graitem.ChildID);
                        if (node != null)
                        {
                            string fullpath = node.FullPath;
                            ShowMapDetail(m_ToolDescription, node.ObjectInfo.FullName, fullpath, isopen);
                        }
                    }
                }
                else if (e.EventSourse is MapCustomizeCell || e.EventSourse is MapCustomizeBaseCell || e.EventSourse is PiePiece)
                {
                    MapCustomizeCell hitCellmap = e.EventSourse as MapCustomizeCell;
                    MapCustomizeBaseCell hitCellbase = e.EventSourse as MapCustomizeBaseCell;
                    PiePiece hitCellPice = e.EventSourse as PiePiece;
                    string strkey = null;
                    StringBuilder stringBuilder = null;
                    if (hitCellmap != null && hitCellmap.Parent != null)
                    {
                        stringBuilder = new StringBuilder(hitCellmap.Parent.Description);
                        if (hitCellmap.Key != null)
                        {
                            strkey = hitCellmap.Key;
                        }
                    }
                    else if (hitCellbase != null)
                    {
                        stringBuilder = new StringBuilder(hitCellbase.Description);
                        strkey = hitCellbase.Key;
                    }
                    else if (hitCellPice != null)
                    {
                        stringBuilder = new StringBuilder(hitCellPice.Parent.Description);
                        strkey = hitCellPice.Key;
                    }

                    if (strkey != null && stringBuilder != null)
                    {
                        GraphicItem gra = new GraphicItem();
                        gra.GetStringToStruct(strkey);
                        getObjectFullPath(gra, isopen, stringBuilder);
                    }

                }
            }
        }


        /// <summary>
        /// Tree view used by the double-click jump and by the simple-map menu entry. While it is
        /// null, both actions do nothing.
        /// </summary>
        UiTreeView m_FocuseTreeView;
        public UiTreeView FocuseTreeView
        {
            get { return m_FocuseTreeView; }
            set
            {
                m_FocuseTreeView = value;
            }
        }

        /// <summary>
        /// Every resize re-fits the zoom panel to the last loaded background bounds. While no
        /// bounds are known (Rect.Empty), the zoom is left as it is.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (!m_bround.IsEmpty)
            {
                MapCtrl.ZoomPanel.AnimatedZoomTo(m_bround, MapCtrl);
            }
        }

        /// <summary>
        /// Ignored while the control has zero width or height, which is the case before layout.
        /// Otherwise the zoom panel's content size is sent to the toolbox together with the default
        /// background bytes as a fallback.
        /// </summary>
        private void mMapCtrl_LoadExtImageEvent(MapCtrlEx obj)
        {
            if (this.ActualWidth != 0 && this.ActualHeight != 0)
            {
                FrameworkElement felement = MapCtrl.ZoomPanel.Content as FrameworkElement;
                if (felement != null)
                {
                    Size cavansSize = new Size(felement.ActualWidth, felement.ActualHeight);
                    mapToolbox.ExtImage(TcpCom, m_FocuseObjectIdentity, cavansSize, m_defaultbytes);
                }
            }
        }

        /// <summary>
        /// 控制
        /// </summary>
        private void LoadDeviceType()
        {

            // Reads ShowAirControl.xml from the configuration folder. The root's IsTrun attribute,
            // parsed by bool.Parse so "True" and "false" work but "1" does not, becomes
            // m_isAirTurn. Each DeviceType element that parses as an integer joins
            // m_listDevicetypes. A missing file leaves both unchanged. Any exception is swallowed,
            // which can leave the file only partly applied: for example IsTrun="yes" throws before
            // any DeviceType is read.
            try
            {
                string filename = UiServices.Path.ConfigPath + "\\ShowAirControl.xml";
                if (File.Exists(filename))
                {
                    XmlDocument doc = new XmlDocument();
                    // A null resolver keeps Load from fetching external DTDs or entities
                    // referenced by the file.
                    doc.XmlResolver = null;
                    doc.Load(filename);
                    string value = doc.DocumentElement.GetAttribute("IsTrun");
                    if (!string.IsNullOrEmpty(value))
                    {
                        m_isAirTurn = bool.Parse(value);
                    }
                    XmlNodeList nodelist = doc.DocumentElement.SelectNodes("DeviceType");
                    int id;
                    foreach (XmlNode node in nodelist)
                    {
                        if (int.TryParse(node.InnerText, out id))
                        {
                            m_listDevicetypes.Add(id);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called by the zoom panel with its current scale and size. Empty or NaN sizes are
        /// ignored. The toolbox update is queued on the dispatcher, and the ext image is refreshed
        /// when a real background is shown with the ext view on, or when only the default image is
        /// present. The toolbox zoom range is then set from the scale up to five times it, for
        /// example 0.4 to 2.0.
        /// </summary>
        private void ZoomPanel_DisplayPanelSize(double scanl, Size panelSize, MapCtrlEx mapctrl)
        {
            if (mapctrl == null)
            {
                return;
            }
            if (panelSize.IsEmpty || double.IsNaN(panelSize.Width) || double.IsNaN(panelSize.Height))
            {
                return;
            }

            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (mapctrl.UiMapCanvas.BackImageBytes != null && mapctrl.ZoomPanel.GetIsShowExt())
                {
                    mapToolbox.ExtImage(TcpCom, m_FocuseObjectIdentity, panelSize, m_defaultbytes);
                }
                else if (mapctrl.UiMapCanvas.BackImageBytes == null && m_defaultbytes != null)
                {
                    mapToolbox.ExtImage(TcpCom, m_FocuseObjectIdentity, panelSize, m_defaultbytes);
                }
                mapToolbox.ScanlMinValueAndMacValue(scanl, scanl * 5);
            }));

        }

        /// <summary>
        /// 关闭提示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ToolDescriptionTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Timer Elapsed runs on a pool thread, so closing the popup is marshalled to the
            // popup's dispatcher. The popup closes only when the canvas reports no item under the
            // pointer.
            if (mMapCtrl.UiMapCanvas.HitItem == null)
            {
                m_ToolDescription.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    m_ToolDescription.IsOpen = false;
                }));
            }
        }

        /// <summary>
        /// Leaving the popup clears the on-popup flag and closes it, so the next hover event can
        /// open fresh content.
        /// </summary>
        void m_ToolDescription_MouseLeave(object sender, MouseEventArgs e)
        {
            m_IsOnToolTipControl = false;
            m_ToolDescription.IsOpen = false;
        }

        /// <summary>
        /// The flag is set only if the popup is actually open; entering a closed popup leaves
        /// tooltip events active.
        /// </summary>
        void m_ToolDescription_MouseEnter(object sender, MouseEventArgs e)
        {
            if (m_ToolDescription.IsOpen)
            {
                m_IsOnToolTipControl = true;
            }
        }

        /// <summary>
        /// Walks up the logical Parent chain to the first Window and hooks its Closed event for the
        /// unsubscribing in parentWin_Closed. The walk follows only FrameworkElement parents, so a
        /// host outside that chain gets no hook. Edit and full-screen buttons are added only when a
        /// connection already exists and it is a server workstation.
        /// </summary>
        void ShowMapControl_Loaded(object sender, RoutedEventArgs e)
        {
            Window parentWin = null;
            FrameworkElement element = this.Parent as FrameworkElement;
            while (element != null)
            {
                if (element is Window)
                {
                    parentWin = (Window)element;
                    break;
                }
                element = element.Parent as FrameworkElement;
            }
            if (parentWin != null)
            {
                parentWin.Closed += parentWin_Closed;
            }

            if (m_TcpCom != null)
            {
                if (m_TcpCom.WorkStationType == WorkStationType.Server)
                {
                    if (IsShowMapEditMenu)
                    {
                        Button btnEditer = new Button();
                        btnEditer.ToolTip = MultiLanguageHelper.GetMultiLanguage("Common.Edit");
                        btnEditer.Content = new Image
                        {
                            Stretch = Stretch.Uniform,
                            Source = new BitmapImage(new Uri(UiServices.Path.ImagePath + "/2DMapIcon/Edit.png"))
                        };
                        btnEditer.Click += EditMap_MouseButtonDown;
                        mapToolbox.AddBarControl(btnEditer);
                    }
                    if (IsShowFullScreen)
                    {
                        Button btnFullScreen = new Button();
                        btnFullScreen.ToolTip = "全屏";
                        btnFullScreen.Click += new RoutedEventHandler(btnFullScreen_Click);
                        btnFullScreen.Content = new Image
                        {
                            Stretch = Stretch.Uniform,
                            Source = new BitmapImage(new Uri(UiServices.Path.ImagePath + "/2DMapIcon/FullScreen.png"))
                        };
                        mapToolbox.AddBarControl(btnFullScreen);
                    }
                }
            }
            // Unsubscribing makes the buttons be added once. Loaded fires again whenever the
            // control is moved into or out of the full-screen dialog.
            this.Loaded -= new RoutedEventHandler(ShowMapControl_Loaded);
            // Fits the view to the current canvas bounds on first display; later loads fit to
            // m_bround instead.
            MapCtrl.ZoomPanel.AnimatedZoomTo(MapCtrl.UiMapCanvas.Bounds, MapCtrl);
        }

        #endregion

        #region 實現

        /// <summary>
        /// Non-null exactly while the control sits in the full-screen dialog.
        /// m_ParentContentControl remembers the host it is returned to.
        /// </summary>
        FullScreenDialog m_FullScreenDialog;
        ContentControl m_ParentContentControl;
        /// <summary>
        /// Toggles full screen by moving this control itself from its parent ContentControl into a
        /// FullScreenDialog. The parent must be a ContentControl for this to work. ShowDialog
        /// blocks until the dialog closes. The Closing handler swaps the icon back, gives the
        /// control back to the original host and nulls the dialog field, whether the dialog was
        /// closed by Escape, by this button or otherwise.
        /// </summary>
        void btnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            Button btnFullScreen = sender as Button;
            if (btnFullScreen != null)
            {
                if (m_FullScreenDialog == null)
                {
                    btnFullScreen.ToolTip = "退出全屏";
                    btnFullScreen.Content = new Image
                    {
                        Stretch = Stretch.Uniform,
                        Source = new BitmapImage(new Uri(UiServices.Path.ImagePath + "/2DMapIcon/ExitFullScreen.png"))
                    };
                    m_FullScreenDialog = new FullScreenDialog();
                    m_FullScreenDialog.PreviewKeyDown += new KeyEventHandler(delegate(object obj, KeyEventArgs args)
                                                         {
                                                             if (args.Key == Key.Escape)
                                                             {
                                                                 m_FullScreenDialog.Close();
                                                             }
                                                         });
                    m_FullScreenDialog.Closing += new System.ComponentModel.CancelEventHandler(delegate(object obj, System.ComponentModel.CancelEventArgs args)
                                                                                               {
                                                                                                   btnFullScreen.ToolTip = "全屏";
                                                                                                   btnFullScreen.Content = new Image
                                                                                                   {
                                                                                                       Stretch = Stretch.Uniform,
                                                                                                       Source = new BitmapImage(new Uri(UiServices.Path.ImagePath + "/2DMapIcon/FullScreen.png"))
                                                                                                   };
                                                                                                   m_FullScreenDialog.Content = null;
                                                                                                   m_ParentContentControl.Content = this;
                                                                                                   m_FullScreenDialog = null;
                                                                                               });
                    m_ParentContentControl = this.Parent as ContentControl;
                    // The old host's content is cleared before the dialog takes the control,
                    // because a WPF element can have only one logical parent at a time; assigning
                    // it to the dialog first would throw.
                    m_ParentContentControl.Content = null;
                    m_FullScreenDialog.Content = this;
                    m_FullScreenDialog.ShowDialog();
                    if (m_FullScreenDialog != null)
                    {
                        m_FullScreenDialog.Focus();
                        m_FullScreenDialog.Activate();
                    }
                }
                else
                {
                    // While in full screen the button lives inside the modal dialog, so this click
                    // comes from there, and closing runs the Closing handler that restores the
                    // control.
                    m_FullScreenDialog.Close();
                }
            }
        }

        /// <summary>
        /// Undoes the service-level subscriptions made in the constructor, plus the
        /// MessageBagReceived handler on the current m_TcpCom. Handlers on MapCtrl, the popup and
        /// this control are not removed here, since those objects are owned by the control.
        /// </summary>
        private void parentWin_Closed(object sender, EventArgs e)
        {

            if (sender is Window)
            {
                Window win = (Window)sender;
                win.Closed -= new EventHandler(parentWin_Closed);
            }

            FrameworkWindowHolder.FrameworkWindow.ServerManager.LoginCompleted -= ServerManager_LoginCompleted;
            FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.NodeAdded -= new EventHandler<AddDataNodeEventArgs>(TreeData_NodeAdded);
            FrameworkWindowHolder.FrameworkWindow.ServerManager.CommunicationCreated -= ServerManager_CommunicationCreated;
            FrameworkWindowHolder.FrameworkWindow.ServerManager.CommunicationRemoved -= ServerManager_CommunicationRemoved;
            AlarmService.AlarmManager.AlarmAdded -= AlarmManager_AlarmAdded;
            AlarmService.AlarmManager.AlarmRemoved -= AlarmManager_AlarmRemoved;
            TreeIconsConfigService.TreeDataNodeStatusChanged -= TreeIconsConfigService_TreeDataNodeStatusChanged;
            if (m_TcpCom != null)
            {
                m_TcpCom.MessageBagReceived -= Communication_MessageBagReceived;
            }
        }

        /// <summary>
        /// 实现双击快速跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mMapCtrl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Left double click only. The chosen item's key is decoded and looked up under the
            // top-level server of m_TcpCom. The hosting-window menu type is reset to this
            // control's type. For class ID 85, ShowAirController runs first: it rereads
            // ShowAirControl.xml, so m_isAirTurn is current when it is checked. When m_isAirTurn
            // is false the event is marked handled, and later handlers of this double click do not
            // run.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            MapCtrlEx mapCtrl = sender as MapCtrlEx;

            List<MapItem> pitems = mapCtrl.UiMapCanvas.HitItems;


            MapItem item = GetMapItem(pitems, null);
            if (item != null)
            {
                GraphicItem graItem = new GraphicItem();
                graItem.GetStructBytes(item.Key);
                UiTreeDataNode treeDataNode = GetUiTreeDataNode((UiClassID)graItem.ChildClassID, graItem.ChildID);
                if (treeDataNode != null)
                {
                    m_ParentType = this.GetType();
                    if (graItem.ChildClassID == 85)
                    {
                        ShowAirController(treeDataNode);
                        if (!m_isAirTurn)
                        {
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 实现放大缩小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mMapCtrl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Handling the event keeps the zoom panel from scrolling as well. Each wheel delta
            // adds Delta/1000 to the scale, and only shrinking is clamped. Example: scale 1.0 and
            // one notch down (Delta -120) gives 0.88, and with a toolbox minimum of 0.9 it becomes
            // 0.9. Growing has no upper limit here. Exceptions are swallowed so a failed zoom
            // leaves the view as it was.
            try
            {
                e.Handled = true;
                double x = e.Delta / 1000.0;
                double scale = MapCtrl.ZoomPanel.ContentScale;
                scale += x;
                if (x < 0 && scale < mapToolbox.ZoomMinimum)
                {
                    scale = mapToolbox.ZoomMinimum;
                }
                MapCtrl.Zoom(scale, e.Delta);

            }
            catch (Exception)
            {
                return;
            }
        }

        private void ShowDialTelephone(UiTreeDataNode dataNode)
        {
        }

        /// <summary>
        /// Taken from the IsTrun attribute. While false, a double click on class ID 85 is marked
        /// handled.
        /// </summary>
        bool m_isAirTurn = false;
        /// <summary>
        /// Rereads the device-type configuration, then asks the node's main communicator for the
        /// object in save mode All. A successful, non-empty answer ends the callback with no
        /// further action. A failed answer shows the server's error text in a message box. A
        /// successful but empty answer does nothing.
        /// </summary>
        private void ShowAirController(UiTreeDataNode dataNode)
        {
            LoadDeviceType();
            UiServerTcpCommunication comm = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(dataNode);

            if (comm == null)
            {
                return;
            }
            UiMessageBag msg = new UiMessageBag(BaseMessageCmdId.GET_TYPESNAMEOBJECT, dataNode.ServerNO,
                                   MsgProperty.None);
            msg.MessageData = new List<object>();
            msg.MessageData.Add(UiObjectSaveMode.All);
            List<UiObjectIdentity> ltclassid = new List<UiObjectIdentity>();
            ltclassid.Add(new UiObjectIdentity(dataNode.ObjectInfo.ObjectClassId, dataNode.ObjectInfo.Id));
            msg.MessageData.Add(ltclassid);
            comm.SendMessageBag(msg, delegate (UiServerTcpCommunication comm2, UiMessageBag rndMsg, UiMessageBag sendMsg)
            {
                if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode) && rndMsg.MessageData.Count > 1)
                {
                    List<UiNameObject> uiobjs = rndMsg.MessageData[1] as List<UiNameObject>;
                    if (uiobjs != null && uiobjs.Count > 0)
                    {
                        return;
                    }
                }
                else
                {
                    string msgText = Services.Text.GetText(rndMsg.Head.ErrorCode);
                    UiMessageBox.ShowDialog(msgText);
                }
            });
        }

        /// <summary>
        /// 通过类型和ID获取相应的树节点
        /// </summary>
        /// <param name="classID"></param>
        /// <param name="objectID"></param>
        /// <returns></returns>
        UiTreeDataNode GetUiTreeDataNode(UiClassID classID, int objectID)
        {
            // Looks the node up in the global tree under the top-level server of the current
            // connection, and returns null while no connection is set.
            UiServerTcpCommunication comm = this.m_TcpCom;
            if (comm != null)
            {
                return FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetNode(comm.TopLevelServerNodeID, classID, objectID);
            }
            return null;
        }

        /// <summary>
        /// Closes the open popup when the pointer has moved more than 10 units down, or any amount
        /// up, since the last tooltip event; horizontal movement keeps it open. Example: recorded y
        /// = 200. At y = 205 the popup stays, at y = 215 or y = 199 it closes. The recorded point
        /// is then reset to the origin.
        /// </summary>
        private void ShowMapControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_ToolDescription != null)
            {
                if (m_ToolDescription.IsOpen)
                {
                    Point tempPoint = System.Windows.Input.Mouse.GetPosition(this);
                    double y = tempPoint.Y - m_tooltiptempPoint.Y;
                    if (y > 10 || y < 0)
                    {
                        m_ToolDescription.IsOpen = false;
                        m_tooltiptempPoint = new Point();
                    }
                }
            }
        }

        private void ShowMapControl_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 登录完成后更新报警和被监视点的信息
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">LoginOutEventArgs</param>
        private void ServerManager_LoginCompleted(object sender, LoginOutEventArgs e)
        {
            // A successful login clears m_isRegister so RegisterMessage sends the point-report
            // request again, this time on the logged-in communicator.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(e.ResultCode))
            {
                UiServerTcpCommunication com = e.Communicator;
                m_isRegister = false;
                RegisterMessage(com);
            }
        }

        /// <summary>
        /// Set once the report-points request has been sent. It is cleared only by a successful
        /// login, so focusing other nodes in between does not send it again.
        /// </summary>
        bool m_isRegister;
        /// <summary>
        /// Sends OPERATE_REPORT_POINTS for four classes (device points, air conditioners, PDUs and
        /// collectors) without waiting for a reply. The reports that follow arrive as
        /// OPERATE_RSP_POINTS or OPERATE_RSP_POINTS_VALUE and are applied by message2F001.
        /// </summary>
        public void RegisterMessage(UiServerTcpCommunication tcpcom)
        {
            if (!m_isRegister)
            {
                m_isRegister = true;
                UiMessageBag msg = new UiMessageBag(DeviceMessageCmdId.OPERATE_REPORT_POINTS, tcpcom.TopLevelServerNO, MsgProperty.None, false);
                List<int> listid = new List<int>();
                listid.Add((int)UiClassID.CID_UiDevicePoint);
                listid.Add((int)UiClassID.CID_DeviceAirCondition);
                listid.Add((int)UiClassID.CID_DevicePDU);
                listid.Add((int)UiClassID.CID_DeviceCollector);
                msg.MessageData.Add(listid);
                tcpcom.SendMessageBag(msg);
            }
        }

        /// <summary>
        /// 相关节点事件通知
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">AddDataNodeEventArgs</param>
        private void TreeData_NodeAdded(object sender, AddDataNodeEventArgs e)
        {
            // Retries cells that could not be drawn earlier. When a node appears in the tree whose
            // key is in m_DicFailMapItem and an icon exists for its class and status, a labelled
            // icon image is loaded with the stored key and cell bytes. Every exception is
            // swallowed so tree updates never fail here.
            try
            {
                UiTreeDataNode item = e.DataNode;
                if (item == null)
                {
                    return;
                }
                GraphicItem gra = new GraphicItem();
                gra.ChildClassID = (int)item.ObjectInfo.ObjectClassId;
                gra.ChildID = item.ObjectInfo.Id;

                // Fetches the node again from its own tree by class and ID, which also gives the
                // node's StatusIndex for the icon choice.
                UiTreeDataNode uinameobject = e.DataNode.Tree.GetNode(e.DataNode.TopLevelServerNodeID, (UiClassID)gra.ChildClassID, gra.ChildID);
                BitmapSource bitSource = null;
                if (uinameobject != null)
                {
                    bitSource = WelneTro.Services.TreeIconsConfigService.GetBitMapImage((int)uinameobject.ObjectInfo.ObjectClassId, uinameobject.StatusIndex, WelneTro.Services.TreeIconInfo.IconSize.Size64);
                }

                if (bitSource != null)
                {
                    KeyValuePair<byte[], byte[]> keyvaluePair;
                    if (m_DicFailMapItem.TryGetValue(gra.GetStringKey(), out keyvaluePair))
                    {

                        try
                        {
                            MapItemImage image = new MapItemImage(mMapCtrl.UiMapCanvas);
                            image.AddImage(bitSource);
                            image.IsIcons = true;
                            image.Label = uinameobject.ObjectInfo.FullName;
                            mMapCtrl.UiMapCanvas.LoadData(keyvaluePair.Key, image, keyvaluePair.Value);
                            image.EventMapItemSizeChanage += mapitemImage_EventMapItemSizeChanage;
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }


            }
            catch
            {

            }
        }

        void mapitemImage_EventMapItemSizeChanage(MapItem obj)
        {

        }

        /// <summary>
        /// 报警清除后更新图元的显示状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlarmManager_AlarmRemoved(object sender, AlarmEventArgs e)
        {
            // Recomputes how many alarms of this class are still active on the source device, then
            // sets the cell whose key is that device, CID_UiAlarm and the alarm class. The cell
            // gets 1 while any remain and 0 when none do. Example: a device with two alarms of
            // class 5 loses one, the count is 1 and the cell stays 1.
            if (FocuseTreeNode == null)
            {
                return;
            }
            if (FocuseTreeNode.Tree == null)
            {
                return;
            }

            int alarmOccurCount = AlarmService.AlarmManager.GetDeviceAlarmClassCount(e.ServerId, e.AlarmData.AlarmSource, e.AlarmData.AlarmClass);
            // The alarm source is resolved to its device node in the focused node's tree. Alarms
            // on devices outside that tree do not change the map.
            UiTreeDataNode deviceNode = FocuseTreeNode.Tree.GetDeviceNode(FocuseTreeNode.TopLevelServerNodeID, e.AlarmData.AlarmSource);
            if (deviceNode != null)
            {
                int old = e.AlarmData.AlarmClass;
                GraphicItem graitem = new GraphicItem();
                graitem.ChildClassID = (int)deviceNode.ObjectInfo.ObjectClassId;
                graitem.ChildID = deviceNode.ObjectInfo.Id;
                graitem.AttributeClassID = (int)UiClassID.CID_UiAlarm;
                graitem.AttributeID = e.AlarmData.AlarmClass;
                int type = 0;
                if (alarmOccurCount != 0)
                {
                    type = 1;
                }
                MapCtrl.UiMapCanvas.SetBindingData(graitem.GetStringKey(), type);
                e.AlarmData.AlarmClass = old;
            }

        }

        /// <summary>
        /// 报警增加后更新图元的显示状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlarmManager_AlarmAdded(object sender, AlarmEventArgs e)
        {
            // Unlike removal, no counting is done: the new alarm alone sets the cell to 0 if it is
            // already cleared and to 1 otherwise.
            if (FocuseTreeNode == null)
            {
                return;
            }
            if (FocuseTreeNode.Tree == null)
            {
                return;
            }
            UiTreeDataNode deviceNode = FocuseTreeNode.Tree.GetDeviceNode(FocuseTreeNode.TopLevelServerNodeID, e.AlarmData.AlarmSource);
            if (deviceNode != null)
            {
                int old = e.AlarmData.AlarmClass;
                GraphicItem graitem = new GraphicItem();
                graitem.ChildClassID = (int)deviceNode.ObjectInfo.ObjectClassId;
                graitem.ChildID = deviceNode.ObjectInfo.Id;
                graitem.AttributeClassID = (int)UiClassID.CID_UiAlarm;
                graitem.AttributeID = e.AlarmData.AlarmClass;
                int type = e.AlarmData.IsCleared() ? 0 : 1;
                MapCtrl.UiMapCanvas.SetBindingData(graitem.GetStringKey(), type);
                e.AlarmData.AlarmClass = old;
            }

        }

        /// <summary>
        /// 服务TcpCom
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ServerManager_CommunicationCreated(object sender, CommunicationEventArgs e)
        {
            // Removing before adding keeps exactly one subscription per connection, even when
            // loadChangeNameObject has already attached the same handler.
            e.Communication.MessageBagReceived -= Communication_MessageBagReceived;
            e.Communication.MessageBagReceived += Communication_MessageBagReceived;
        }

        private void ServerManager_CommunicationRemoved(object sender, CommunicationEventArgs e)
        {
            e.Communication.MessageBagReceived -= Communication_MessageBagReceived;
        }

        /// <summary>
        /// Routes server messages by command ID. Point reports go to message2F001, property changes
        /// to message1F007, and general alarm records to messageAF0001. The five IDs 0xF001–0xF005
        /// may carry a UiNameObject at index 2 of a three-entry payload. In that case the whole map
        /// reloads if the object is the focused one, and every item bound to the object is
        /// relabelled.
        /// </summary>
        private void Communication_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            if (e.MessageBag != null)
            {
                UiMessageBag message = e.MessageBag;

                switch (message.CmdID)
                {
                    case DeviceMessageCmdId.OPERATE_RSP_POINTS_VALUE:
                    case DeviceMessageCmdId.OPERATE_RSP_POINTS:
                    case 0xEF001:
                        message2F001(message);
                        break;

                    case UiMessageProperty.SET_OBJECT_PROPERTY:
                        message1F007(message);
                        break;

                    case 0xF001:
                    case 0xF002:
                    case 0xF003:
                    case 0xF004:
                    case 0xF005:

                        UiNameObject uinameobject = null;
                        if (e.MessageBag.MessageData.Count == 3)
                        {
                            uinameobject = (UiNameObject)e.MessageBag.MessageData[2];
                        }

                        if (uinameobject != null && m_FocuseObjectIdentity.ClassId == uinameobject.ObjectClassId && m_FocuseObjectIdentity.Id == uinameobject.Id)
                        {
                            UiObjectSaveMode? mode = e.MessageBag.MessageData[0] as UiObjectSaveMode?;
                            // True when every flag in mode is also part of TempDatabaseManager,
                            // for example mode equal to TempDatabaseManager, or mode with no flags
                            // at all; such messages are ignored.
                            if (mode.HasValue && (mode.Value | UiObjectSaveMode.TempDatabaseManager) == UiObjectSaveMode.TempDatabaseManager)
                            {
                                return;
                            }
                            // A missing mode or one including the Database flag reloads the whole
                            // map. No callbacks are passed, so m_LoadIdentity stays the same.
                            if (!mode.HasValue || (mode.Value & UiObjectSaveMode.Database) != 0)
                            {
                                LoadNameObject(mMapCtrl, GetType());
                            }
                        }

                        if (uinameobject != null)
                        {
                            // Fetches the object as stored in the design file. If that lookup
                            // returns null, the object from the message is used instead. The key
                            // holds only class and ID, so every item bound to the object gets the
                            // new FullName.
                            SyvoRo.Data.UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiNameObject>(e.Communication, e.Communication.TopLevelServerNO, uinameobject.ObjectClassId, uinameobject.Id, delegate (UiNameObject obj)
                            {
                                if (obj != null)
                                {
                                    uinameobject = obj;
                                }
                                GraphicItem gra = new GraphicItem();
                                gra.ChildClassID = (int)uinameobject.ObjectClassId;
                                gra.ChildID = uinameobject.Id;
                                mMapCtrl.UiMapCanvas.ChangeItemLabel(gra.GetStringKey(), uinameobject.FullName);
                            }, UiObjectSaveMode.DesignFile);
                        }



                        break;

                    case UiMessageCmdIdForAlarm.ADD_RSP_GENERAL_ALARM_RECORD:
                        messageAF0001(message);   //发送的通用报警
                        break;
                }
            }
        }

        /// <summary>
        /// 監視会話更新请求
        /// </summary>
        /// <param name="message"></param>
        private void message22F001(UiMessageBag message)
        {
            // Payload: index 0 class ID, 1 object ID, 2 a string and 3 a byte. These are handed to
            // every auto-arrangement item bound to the object. When SetDisplayItem reports false,
            // the item's width and height are reset.
            if (message != null)
            {
                if (message.MessageData.Count > 3)
                {
                    GraphicItem gra = new GraphicItem();
                    gra.ChildClassID = (int)message.MessageData[0];
                    gra.ChildID = (int)message.MessageData[1];
                    List<MapItem> listmapitem = null;
                    if (MapCtrl.UiMapCanvas.DicUiClassMapItem.TryGetValue(gra.GetStringKey(), out listmapitem))
                    {
                        foreach (MapItem item in listmapitem)
                        {
                            MapAutoArrangementItem arrangementitem = item as MapAutoArrangementItem;
                            if (arrangementitem != null)
                            {
                                bool isresult = arrangementitem.SetDisplayItem((string)message.MessageData[2], (byte)message.MessageData[3]);
                                if (!isresult)
                                {
                                    arrangementitem.ResetItemWithAndHeight();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更改对象属性
        /// </summary>
        /// <param name="message"></param>
        private void message1F007(UiMessageBag message)
        {
            // The property key uses the object's class as both child and attribute class and the
            // property ID as the attribute. Canvas errors are swallowed so one bad value does not
            // interrupt message handling.
            if (message != null)
            {
                if (message.MessageData.Count > 0)
                {
                    UiObjectPropertyStuct uiobjpropertystruct = (UiObjectPropertyStuct)message.MessageData[0];
                    GraphicItem gra = new GraphicItem();
                    gra.ChildClassID = (int)uiobjpropertystruct.ClassID;
                    gra.ChildID = uiobjpropertystruct.ID;
                    gra.AttributeClassID = (int)uiobjpropertystruct.ClassID;
                    gra.AttributeID = uiobjpropertystruct.PropertyID;
                    try
                    {
                        MapCtrl.UiMapCanvas.SetBindingData(gra.GetStringKey(), uiobjpropertystruct.PropertyValue);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        

        /// <summary>
        /// /点。值改变要求 
        /// </summary>
        /// <param name="message"></param>
        private void message2F001(UiMessageBag message)
        {
            // MessageData[2] is the list of reported points. Each key is built only from the
            // point's device type and ID, and a failure for one point is swallowed so the
            // remaining points are still applied.
            if (message.CmdID == DeviceMessageCmdId.OPERATE_RSP_POINTS_VALUE || message.CmdID == DeviceMessageCmdId.OPERATE_RSP_POINTS)
            {
                if (message.MessageData.Count > 2)
                {
                    foreach (DevicePoint item in (List<DevicePoint>)message.MessageData[2])
                    {
                        GraphicItem gra = new GraphicItem();
                        gra.ChildClassID = (int)item.DeviceType;
                        gra.ChildID = item.ID;
                        try
                        {
                            OnSetBindingData(gra, item);
                        }


                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the report's DeviceData text when present. Otherwise the point is fetched from the
        /// name-object manager on m_TcpCom, the raw DataBytes are decoded through SetValue, and the
        /// point's ValueString is shown once the fetch completes.
        /// </summary>
        private void OnSetBindingData(GraphicItem graphicItem, DevicePoint item)
        {
            if (item.DeviceData != null)
            {
                MapCtrl.UiMapCanvas.SetBindingData(graphicItem.GetStringKey(), item.DeviceData.ToString());
            }
            else
            {
                UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiDevicePoint>(m_TcpCom, m_TcpCom.TopLevelServerNO, item.DeviceType, item.ID, delegate (UiDevicePoint devicePoint)
                {
                    if (devicePoint != null)
                    {
                        devicePoint.SetValue(item.DataBytes);
                        MapCtrl.UiMapCanvas.SetBindingData(graphicItem.GetStringKey(), devicePoint.ValueString);
                    }
                });
            }
        }

        /// <summary>
        /// 接收的实时报警
        /// </summary>
        /// <param name="message"></param>
        private void messageAF0001(UiMessageBag message)
        {
            // Payload: 0–1 alarm source class and ID, 2–6 the cell key parts, 7 the edit time and
            // 8 the state. It applies only when the source is the focused node. State 0 deletes
            // the cell and reloads just that cell. State 1 only deletes it, and other states are
            // ignored.
            if (message != null)
            {
                if (message.MessageData.Count > 7)
                {
                    GraphicItem gra = new GraphicItem();

                    int alarmSourceClassID = (int)message.MessageData[0];
                    int alarmSourceID = (int)message.MessageData[1];


                    gra.ChildClassID = (int)message.MessageData[2];
                    gra.ChildID = (int)message.MessageData[3];

                    gra.AttributeClassID = (int)message.MessageData[4];

                    gra.AttributeID = (int)message.MessageData[5];

                    gra.IndexID = (long)message.MessageData[6];

                    int state = (int)message.MessageData[8];
                    if (FocuseTreeNode != null)
                    {
                        if ((int)FocuseTreeNode.ObjectInfo.ObjectClassId == alarmSourceClassID && FocuseTreeNode.ObjectInfo.Id == alarmSourceID)
                        {
                            if (state == 0)
                            {
                                MapSimpleData mapsimple = new MapSimpleData();
                                mapsimple.EditCellDataTime = (DateTime)message.MessageData[7];
                                mapsimple.IndexID = gra.IndexID;
                                mapsimple.MapBindingCellData = gra.GetKeyBytes();
                                List<MapSimpleData> alldata = new List<MapSimpleData>() { mapsimple };
                                MapCtrl.UiMapCanvas.DeleteMapItem(gra);
                                // The single cell is fed through the normal load path, cache first
                                // and then the server, with no end callback. Two lists are passed
                                // because loadNewMapData consumes one and uses the other for the
                                // final value pass.
                                loadNewMapData(MapCtrl, null, alldata, alldata.ToList(), this.GetType());
                            }
                            else if (state == 1)
                            {
                                MapCtrl.UiMapCanvas.DeleteMapItem(gra);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops and forgets the tooltip timer, and does nothing when none exists.
        /// </summary>
        private void ToolTipStop()
        {
            if (m_showToolTiptime != null)
            {
                m_showToolTiptime.Stop();
                m_showToolTiptime = null;
            }
        }

        /// <summary>
        /// 显示详细面板
        /// </summary>
        /// <param name="popup"></param>
        /// <param name="desc"></param>
        /// <param name="fullpath"></param>
        /// <param name="isopen"></param>
        public void ShowMapDetail(Popup popup, string desc, string fullpath, bool isopen)
        {
            // Builds new detail content for each call and puts it in m_ToolDescription. The popup
            // argument only reaches the detail's constructor. With isopen false, the content is
            // prepared but the popup stays closed.
            MapItemDetail detailwindow = new MapItemDetail(popup);
            detailwindow.NameObjectDescription = desc;
            detailwindow.NameObjectFullPath = fullpath;
            m_ToolDescription.Child = detailwindow;
            m_ToolDescription.IsOpen = isopen;
        }

        /// <summary>
        /// Fills the popup for a customized cell or pie piece. A device point is fetched from the
        /// server, and the path becomes its parent device's FullPath plus the point name. An alarm
        /// class bound to an alarm gets a detail with a help button and alarm titles. Anything else
        /// is resolved synchronously from the tree. Both asynchronous branches show content only if
        /// some item is still under the pointer when the answer arrives.
        /// </summary>
        void getObjectFullPath(GraphicItem gra, bool ishow, StringBuilder stringDescription)
        {
            // The description text is taken now, because the server callbacks below may run after
            // the caller's StringBuilder has moved on.
            string resultdesc = stringDescription.ToString();
            UiServerTcpCommunication temptcpcom = m_TcpCom;
            if (UiNameObject.IsDerivedFrom((UiClassID)gra.ChildClassID, UiClassID.CID_UiDevicePoint))
            {
                UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiDevicePoint>(temptcpcom, temptcpcom.TopLevelServerNO, (UiClassID)gra.ChildClassID, gra.ChildID, delegate (UiDevicePoint nameObject)
                {
                    if (nameObject != null)
                    {
                        if (FocuseTreeNode.Tree == null)
                        {
                            return;
                        }
                        UiTreeDataNode deviceNode = FocuseTreeNode.Tree.GetDeviceNode(temptcpcom.TopLevelServerNodeID, nameObject.ParentDeviceID);
                        if (deviceNode != null)
                        {
                            if (mMapCtrl.UiMapCanvas.HitItem != null)
                            {
                                string desc = deviceNode.FullPath + "/" + nameObject.FullName;
                                ShowMapDetail(m_ToolDescription, resultdesc, desc, ishow);
                            }
                        }
                    }
                });
            }
            else if (UiNameObject.IsDerivedFrom((UiClassID)gra.ChildClassID, UiClassID.CID_UiAlarmClass)
                && UiNameObject.IsDerivedFrom((UiClassID)gra.AttributeClassID, UiClassID.CID_UiAlarm))
            {
                UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiAlarmClass>(temptcpcom, temptcpcom
                    .TopLevelServerNO, (UiClassID)gra.AttributeClassID, gra.AttributeID, delegate (UiAlarmClass nameObject)
                    {
                        if (nameObject != null)
                        {
                            UiTreeDataNode deviceNode = FocuseTreeNode.Tree.GetDeviceNode(temptcpcom.TopLevelServerNodeID, gra.ChildID);
                            if (deviceNode != null)
                            {
                                if (mMapCtrl.UiMapCanvas.HitItem != null)
                                {
                                    MapItemDetail itemDetail = new MapItemDetail(m_ToolDescription, gra, temptcpcom);
                                    itemDetail.HelpButtonVisibility = Visibility.Visible;
                                    itemDetail.NameObjectDescription = resultdesc;
                                    itemDetail.NameObjectFullPath = deviceNode.FullPath + "/" + nameObject.FullName;
                                    itemDetail.DetailTitle = (WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("ShowMapControl.AlarmPlanDetail"));
                                    itemDetail.DetailFullpath = (WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("ShowMapControl.AlarmFullPath"));
                                    m_ToolDescription.Child = itemDetail;
                                    m_ToolDescription.IsOpen = ishow;
                                }
                            }
                        }
                    });
            }
            else
            {
                UiTreeDataNode node = this.FocuseTreeNode.Tree.GetNode(this.FocuseTreeNode.TopLevelServerNodeID, (UiClassID)gra.ChildClassID, gra.ChildID);
                if (node != null)
                {
                    string fullpath;
                    // For classes whose property type is an enum, AttributeID is converted with
                    // Enum.Parse from its number string; for example AttributeID 3 gives
                    // Enum.Parse(type, "3"). The enum value's display text is appended to the
                    // path.
                    if (UiNameObject.GetObjectPropertyEnumType((UiClassID)gra.ChildClassID).BaseType == typeof(Enum))
                    {
                        fullpath = node.FullPath + "/" + Services.Text.GetText((Enum)Enum.Parse(UiNameObject.GetObjectPropertyEnumType((UiClassID)gra.ChildClassID), gra.AttributeID.ToString()));
                    }
                    else
                    {
                        fullpath = node.FullPath;
                    }
                    ShowMapDetail(m_ToolDescription, resultdesc, fullpath, ishow);
                }
            }
        }

        /// <summary>
        /// 根据类型加载节点Map数据
        /// </summary>
        /// <param name="mapCtrl"></param>
        public void LoadNameObject(MapCtrlEx mapCtrl, Type controltype, System.Action loadEnd = null, System.Action loadBackImage = null)
        {
            // Loads the focused object's map into mapCtrl, which is either the main map or an
            // editor's. It returns silently, without calling loadEnd, when the focused node, its
            // tree or its top-level server node is missing. The actual fetching continues
            // asynchronously in loadChangeNameObject.
            m_bround = System.Windows.Rect.Empty;
            if (FocuseTreeNode == null)
            {
                return;
            }
            if (FocuseTreeNode.Tree == null)
            {
                return;
            }

            if (FocuseTreeNode.TopLevelServerNode == null)
            {
                return;
            }
            // loadEnd is wrapped so that, when the caller supplied it, the canvas is also switched
            // to ShowModel.Back drawing right after it runs.
            System.Action actionEnd = new System.Action(() =>
                                                        {
                                                            if (loadEnd != null)
                                                            {
                                                                loadEnd();
                                                                mapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.Back);
                                                            }
                                                        });
            if (loadBackImage != null)
            {
                // Only loads that bring a loadBackImage callback start a new generation; loads
                // without one share the current generation.
                m_LoadIdentity++;
            }
            loadChangeNameObject(UiObjectSaveMode.All, mapCtrl, m_LoadIdentity, controltype, actionEnd, loadBackImage);
            try
            {
                // Reads MapConfig.xml right after the request is sent, before any cell arrives.
                // The options always go to mMapCtrl, even when mapCtrl is an editor's map.
                LoadXml();
            }
            catch
            {

            }
        }



        /// <summary>
        /// The core of the load. A generation mismatch or a missing connection ends at once with
        /// loadEnd. Otherwise it records the identity being loaded, hooks message handling and
        /// fetches the object in the given save mode. The callback turns the object's background
        /// into the canvas background, or falls back to the grey default when it has none. It then
        /// starts the cell load through loadAllCell.
        /// </summary>
        private void loadChangeNameObject(UiObjectSaveMode mode, MapCtrlEx mapCtrl, int loadidentity, Type controlType, System.Action loadEnd = null, System.Action loadBackImage = null)
        {
            if (loadidentity != m_LoadIdentity)
            {
                if (loadEnd != null)
                {
                    loadEnd();
                }
                return;
            }
            if (m_TcpCom == null)
            {
                if (loadEnd != null)
                {
                    loadEnd();
                }
                return;
            }
            UiClassID classid = m_FocuseObjectIdentity.ClassId;
            int id = m_FocuseObjectIdentity.Id;
            // Fixes the server node ID for this load so later cell and alarm lookups use it even
            // if m_TcpCom changes meanwhile.
            m_topServerId = m_TcpCom.TopLevelServerNodeID;
            s_NameObject = new UiObjectIdentity(classid, id);
            if (m_TcpCom != null)
            {
                m_TcpCom.MessageBagReceived -= Communication_MessageBagReceived;
                m_TcpCom.MessageBagReceived += Communication_MessageBagReceived;
            }
            UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiNameObject>(m_TcpCom, m_TcpCom.TopLevelServerNO, classid, id, delegate (UiNameObject nameobj)
            {
                m_TempListByte = new List<byte[]>();
                m_DicFailMapItem.Clear();
                // Both collections are reset before the focus test, so even a response for a node
                // that is no longer focused clears them. Such a response ends here without calling
                // loadEnd.
                if (this.FocuseTreeNode == null || FocuseTreeNode.ObjectInfo.ObjectClassId != classid || FocuseTreeNode.ObjectInfo.Id != id)
                {
                    return;
                }
                UiNameObject obj = nameobj;
                if (obj == null)
                {
                    if (loadEnd != null)
                    {
                        loadEnd();
                    }
                    return;
                }
                byte[] backImage = null;
                if (mode == UiObjectSaveMode.DesignFile)
                {
                    // In DesignFile mode the background is taken from the local cache, matched by
                    // identity, the server's machine code and the object's ModifyTime. When the
                    // cache has nothing, the load restarts in All mode.
                    if (!CacheMapData.IsCacheBackImage(s_NameObject, m_TcpCom.RemoteStringMachineCode, out backImage, obj.ModifyTime))
                    {
                        loadChangeNameObject(UiObjectSaveMode.All, mapCtrl, loadidentity, controlType, loadEnd);
                    }
                }
                else if (obj.DefalutIamgeBytes != null)
                {
                    mapCtrl.UiMapCanvas.ClearAllItem();
                    backImage = obj.DefalutIamgeBytes;
                    if (backImage != null)
                    {
                        // Stores the freshly loaded image under the object's ModifyTime, the value
                        // the DesignFile branch uses when it looks it up.
                        CacheMapData.SaveCacheBackImage(s_NameObject, m_TcpCom.RemoteStringMachineCode, backImage, obj.ModifyTime);
                    }
                }
                else if (obj.DefalutIamgeBytes == null)
                {
                    if (mapCtrl.UiMapCanvas.BackImageBytes != null)
                    {
                        mapCtrl.UiMapCanvas.ClearAllItem();
                    }
                    // Objects without a background get the grey default image and no cells are
                    // requested for them.
                    loadBackDefaluImage(mapCtrl, loadEnd);
                    if (loadBackImage != null)
                    {
                        loadBackImage();
                    }
                    return;
                }

                if (backImage != null)
                {
                    mapCtrl.UiMapCanvas.ClearAllItem();
                    if (mapCtrl.IsExt == true)
                    {
                        // In ext mode the framed copy from DrawRectangle is only decoded to
                        // measure its size for m_bround; the canvas receives the original bytes.
                        byte[] defauleimage = DrawRectangle(backImage);
                        BitmapImage bitterdefima = new BitmapImage();
                        bitterdefima.BeginInit();
                        bitterdefima.StreamSource = new MemoryStream(defauleimage);
                        bitterdefima.EndInit();
                        // BitmapImage sizes are in device-independent units. A 960×540 px image
                        // stored at 96 DPI gives 960×540, and the same image at 192 DPI gives
                        // 480×270.
                        m_bround = new System.Windows.Rect(new System.Windows.Size(bitterdefima.Width, bitterdefima.Height));
                        MapItemImage item = mapCtrl.UiMapCanvas.LoadBackImage(backImage);
                        if (loadBackImage != null)
                        {
                            loadBackImage();
                        }
                    }
                    else
                    {
                        MapItemImage backitem = mapCtrl.UiMapCanvas.LoadBackImage(backImage);
                        if (backitem != null)
                        {
                            // Without ext mode the bounds come from the loaded background item, or
                            // from the canvas bounds when no item was returned.
                            m_bround = new System.Windows.Rect(0, 0, backitem.Width, backitem.Height);
                        }
                        else
                        {
                            m_bround = mapCtrl.UiMapCanvas.Bounds;
                        }
                        if (loadBackImage != null)
                        {
                            loadBackImage();
                            mapCtrl.ExtImage(null);
                        }
                    }
                    // backImage is passed on only to stop the cell callback if it is null.
                    // AutoSize runs immediately, before any cell has arrived.
                    loadAllCell(backImage, mapCtrl, controlType, loadEnd);
                    mapCtrl.AutoSize();
                }
                else
                {
                    if (loadBackImage != null)
                    {
                        loadBackImage();
                        mapCtrl.ExtImage(null);
                    }
                    if (loadEnd != null)
                    {
                        loadEnd();
                    }
                }
            }, mode);
        }

        /// <summary>
        /// 加载灰色的背景图
        /// </summary>
        /// <param name="mapCtrl"></param>
        private void loadBackDefaluImage(MapCtrlEx mapCtrl, System.Action action)
        {
            // The file is read once and its bytes kept in m_defaultbytes. If the file is missing,
            // the canvas keeps whatever background it already had.
            string filename = UiServices.Path.AppPath + @"Images\DefaultMapBackImage.jpg";
            if (File.Exists(UiServices.Path.AppPath + @"Images\DefaultMapBackImage.jpg"))
            {
                //应用程序图片
                if (m_defaultbytes == null)
                {
                    m_defaultbytes = File.ReadAllBytes(filename);
                }
                if (m_defaultbytes != null)
                {
                    mapCtrl.UiMapCanvas.LoadBackImage(m_defaultbytes);
                }
            }
            // Bounds come from the background element's current ActualWidth and ActualHeight, so
            // they reflect its size at the moment of this call.
            m_bround = new System.Windows.Rect(new System.Windows.Size(mapCtrl.UiMapCanvas.BackImage.ActualWidth, mapCtrl.UiMapCanvas.BackImage.ActualHeight));
            mapCtrl.ZoomPanel.AnimatedZoomTo(m_bround, mapCtrl);
            // Clearing BackImageBytes marks the default image as "no background": IsSetBackground
            // then returns false, and editing first asks for a real image.
            mapCtrl.UiMapCanvas.BackImageBytes = null;
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// 画边框
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private byte[] DrawRectangle(byte[] bytes)
        {
            // Returns PNG bytes with the source's pixel size. The interior stays transparent,
            // since a new Bitmap starts with no pixels set. Only the borders receive the source
            // image, drawn squeezed into one-pixel strips along the left and top edges and into
            // strips that start one pixel before the right and bottom edges.
            MemoryStream result = new MemoryStream();
            MemoryStream ms2 = new MemoryStream();
            MemoryStream ms3 = new MemoryStream();
            MemoryStream ms4 = new MemoryStream();
            System.Drawing.Bitmap oldPreBitmap = new System.Drawing.Bitmap(new MemoryStream(bytes));
            System.Drawing.Bitmap newPreBitmap = new System.Drawing.Bitmap(oldPreBitmap.Width, oldPreBitmap.Height);
            System.Drawing.Graphics grapic = System.Drawing.Graphics.FromImage(newPreBitmap);
            System.Drawing.Rectangle drawR = new System.Drawing.Rectangle(0, 0, 1, oldPreBitmap.Height);
            System.Drawing.Rectangle oriR = new System.Drawing.Rectangle(0, 0, oldPreBitmap.Width, oldPreBitmap.Height);
            grapic.DrawImage(oldPreBitmap, drawR, oriR, System.Drawing.GraphicsUnit.Pixel);
            drawR = new System.Drawing.Rectangle(oldPreBitmap.Width - 1, 0, oldPreBitmap.Width, oldPreBitmap.Height);
            oriR = new System.Drawing.Rectangle(oldPreBitmap.Width - 1, 0, oldPreBitmap.Width, oldPreBitmap.Height);
            grapic.DrawImage(oldPreBitmap, drawR, oriR, System.Drawing.GraphicsUnit.Pixel);
            drawR = new System.Drawing.Rectangle(0, 0, oldPreBitmap.Width, 1);
            oriR = new System.Drawing.Rectangle(0, 0, oldPreBitmap.Width, oldPreBitmap.Height);
            grapic.DrawImage(oldPreBitmap, drawR, oriR, System.Drawing.GraphicsUnit.Pixel);
            drawR = new System.Drawing.Rectangle(0, oldPreBitmap.Height - 1, oldPreBitmap.Width, oldPreBitmap.Height);
            oriR = new System.Drawing.Rectangle(0, oldPreBitmap.Height - 1, oldPreBitmap.Width, oldPreBitmap.Height);
            grapic.DrawImage(oldPreBitmap, drawR, oriR, System.Drawing.GraphicsUnit.Pixel);

            newPreBitmap.Save(result, ImageFormat.Png);
            System.Drawing.Bitmap image = new System.Drawing.Bitmap(new MemoryStream(result.ToArray()));
            System.Drawing.Bitmap image2 = new System.Drawing.Bitmap(image.Width, image.Height);
            System.Drawing.Graphics grapic2 = System.Drawing.Graphics.FromImage(image2);
            grapic.Dispose();
            newPreBitmap.Dispose();
            oldPreBitmap.Dispose();

            return result.ToArray();
        }

        private void loadAllCell(byte[] bytes, MapCtrlEx mapCtrl, Type controltype, System.Action loadEnd = null)
        {
            // Asks the server for the list of cells of the focused map. The reply must have three
            // entries: class ID, object ID and a list of MapSimpleData.
            UiMessageBag messageBag = new UiMessageBag(WorkStationMsgId.PREDEFINED_GROUP_GET_CELLS, m_TcpCom.TopLevelServerNO, MsgProperty.None, false);
            messageBag.MessageData.Add(m_FocuseObjectIdentity.ClassId);
            messageBag.MessageData.Add(m_FocuseObjectIdentity.Id);
            m_TcpCom.SendMessageBag(messageBag, delegate (UiServerTcpCommunication tempTcpcom, UiMessageBag msgResponse, UiMessageBag msgRequest)
            {
                if (bytes == null)
                {
                    return;
                }
                // A missing reply, a wrong entry count or an error code ends the load; a reply
                // that exists shows its error text. loadEnd is not called on this path.
                if (msgResponse == null || msgResponse.MessageData.Count != 3 || ResultCodeEnumJudgeHelper.IsFailed(msgResponse.Head.ErrorCode))
                {
                    if (msgResponse != null)
                    {
                        UiMessageBox.ShowDialog(Services.GetText(msgResponse.Head.ErrorCode));
                    }
                    return;
                }
                // A reply for an object other than the one now focused is dropped, so a slow
                // answer cannot draw the old map over the new one.
                if (m_FocuseObjectIdentity.ClassId != (UiClassID)msgResponse.MessageData[0] || m_FocuseObjectIdentity.Id != (int)msgResponse.MessageData[1])
                {
                    return;
                }
                m_DicMapCelldata = new Dictionary<MapSimpleData, byte[]>();
                List<MapSimpleData> listAllmapSimpleData = msgResponse.MessageData[2] as List<MapSimpleData>;
                List<MapSimpleData> listSimpleData = listAllmapSimpleData.ToList();

                // Both lists handed on are separate copies of the sorted order. loadNewMapData
                // shrinks one while the other drives the final value pass.
                listSimpleData = SortList(listSimpleData);
                mapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.Back);
                listAllmapSimpleData = listSimpleData.ToList();
                loadNewMapData(mapCtrl, loadEnd, listAllmapSimpleData, listSimpleData, controltype);

            });
        }

        /// <summary>
        /// Reorders by IndexID. For each element it scans the working list, and whenever the
        /// element's IndexID is greater than the one at position j, it inserts the element after j
        /// and then removes its first occurrence. Trace with IndexIDs 3,1,2: moving 3 gives 1,3,2
        /// and then 1,2,3; the 1 moves nowhere; the 2 is reinserted in place. Result: 1,2,3.
        /// </summary>
        private List<MapSimpleData> SortList(List<MapSimpleData> listAllmapSimpleData)
        {
            List<MapSimpleData> args = listAllmapSimpleData.ToList();
            for (int i = 0; i < listAllmapSimpleData.Count; i++)
            {
                for (int j = 0; j < args.Count; j++)
                {
                    if (listAllmapSimpleData[i].IndexID > args[j].IndexID)
                    {
                        if (j + 1 < args.Count)
                        {
                            args.Insert(j + 1, listAllmapSimpleData[i]);
                        }
                        else
                        {
                            args.Add(listAllmapSimpleData[i]);
                        }
                        args.Remove(listAllmapSimpleData[i]);
                    }
                }
            }
            return args;
        }

        private void loadNewMapData(MapCtrlEx mapCtrl, System.Action loadEnd, List<MapSimpleData> listSimpleData, List<MapSimpleData> listAllmapSimpleData, Type controlType)
        {

            // Asks the cache which cells of this list it holds, keyed by the map identity and the
            // server's machine code. The cached bytes land in m_DicMapCelldata.
            bool isLoadCacheTure = CacheMapData.IsBeingCaheData(s_NameObject, m_TcpCom.RemoteStringMachineCode, listSimpleData, out m_DicMapCelldata);

            if (isLoadCacheTure)
            {
                // Cached cells are drawn at once and removed from this copy. Only what is left is
                // then fetched from the server one cell at a time.
                List<MapSimpleData> listDecellSimpleData = new List<MapSimpleData>(listSimpleData);
                foreach (MapSimpleData item in listSimpleData)
                {
                    loadCacheMapCell(mapCtrl, 0, listDecellSimpleData, m_DicMapCelldata, item, controlType);
                }
                if (listDecellSimpleData.Count > 0)
                {
                    LoadOnceMapCell(listDecellSimpleData, mapCtrl, 0, controlType, true, () =>
                    {
                        // The value pass runs only for the main map; an editor's map receives
                        // cells but no live values from here.
                        if (mapCtrl == mMapCtrl)
                        {
                            LoadCellEnd(listAllmapSimpleData, loadEnd);
                        }
                        mapCtrl.UiMapCanvas.IsVisablText = mapCtrl.IsVisableText;
                        if (loadEnd != null)
                        {
                            mapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.Back);
                            loadEnd();
                        }
                    }
                   );
                }
                else
                {
                    if (mapCtrl == mMapCtrl)
                    {
                        LoadCellEnd(listAllmapSimpleData, loadEnd);
                    }
                    else if (loadEnd != null)
                    {
                        loadEnd();
                    }
                }

            }
            else
            {

                // The canvas switches to draw mode (ShowModel)(-1) while cells stream in from the
                // server. When there is nothing to fetch it goes straight back to ShowModel.Back.
                mapCtrl.UiMapCanvas.UseDrawMethods((ShowModel)(-1));
                if (listSimpleData.Count > 0)
                {
                    LoadOnceMapCell(listSimpleData, mapCtrl, 0, controlType, true, () =>
                        {
                            if (mapCtrl == mMapCtrl)
                            {
                                LoadCellEnd(listAllmapSimpleData, loadEnd);
                            }
                        }
                    );
                }
                else
                {
                    mapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.Back);
                    if (loadEnd != null)
                    {
                        loadEnd();
                    }
                }
            }

        }

        /// <summary>
        /// Walks all cells in a chain. Action a advances the index and hands the next cell's key to
        /// loadNameObjectData with itself as next. Alarm cells are set immediately, while points
        /// and other objects collect in listgraitem. After the last cell, BatchLoadNameObjectData
        /// fetches the collected objects in one request and then calls loadEnd. loadNameObjectData
        /// calls next synchronously, so the walk runs as one nested call chain.
        /// </summary>
        private void LoadCellEnd(List<MapSimpleData> listAllmapSimpleData, System.Action loadEnd)
        {
            int i = 0;
            if (listAllmapSimpleData.Count <= 0)
            {
                if (loadEnd != null)
                {
                    loadEnd();
                }
                return;
            }
            GraphicItem graItem = new GraphicItem(listAllmapSimpleData[i].MapBindingCellData);
            List<GraphicItem> listgraitem = new List<GraphicItem>();
            System.Action a = null;
            a = new System.Action(() =>
            {
                i++;
                if (listAllmapSimpleData.Count <= i)
                {
                    BatchLoadNameObjectData(() =>
                    {
                        if (loadEnd != null)
                        {
                            loadEnd();
                        }
                    }, m_FocuseObjectIdentity, listgraitem);
                    return;
                }
                graItem = new GraphicItem(listAllmapSimpleData[i].MapBindingCellData);
                loadNameObjectData(a, graItem, m_FocuseObjectIdentity, listgraitem);
            }
            );
            loadNameObjectData(a, graItem, m_FocuseObjectIdentity, listgraitem);
        }

        /// <summary>
        /// Turns a cached cell into the same four-value layout a server reply uses: IndexID, key
        /// bytes, cell bytes and edit time. loadCellData then handles both sources alike. The cell
        /// is removed from the pending list so it is not fetched again, and from the dictionary.
        /// </summary>
        private void loadCacheMapCell(MapCtrlEx mapCtrl, int index, List<MapSimpleData> listSimpleDatas, Dictionary<MapSimpleData, byte[]> dicMapCelldata,
        MapSimpleData listSimpleData, Type controlType)
        {
            MapSimpleData simpleData = listSimpleData;
            GraphicItem gi = new GraphicItem(simpleData.MapBindingCellData);
            string strkey = gi.GetStringKey();
            if (dicMapCelldata.Count > 0 && dicMapCelldata.ContainsKey(simpleData) && dicMapCelldata[simpleData] != null)
            {
                List<object> values = new List<object>();
                values.Add(simpleData.IndexID);
                values.Add(simpleData.MapBindingCellData);
                values.Add(dicMapCelldata[simpleData]);
                values.Add(simpleData.EditCellDataTime);
                loadCellData(mapCtrl, values, controlType);
                listSimpleDatas.Remove(simpleData);
                dicMapCelldata.Remove(simpleData);
            }
        }

        /// <summary>
        /// Fetches the cells one after another, starting at index. Each reply is checked against
        /// s_NameObject, the cell is drawn and its bytes are cached, and the next index is
        /// requested only when the reply's index-2 entry is a byte array. A failed reply, a reply
        /// for another map or a missing byte array ends the chain without loadEnd. Example with
        /// three cells: indexes 0, 1 and 2 are fetched, and at index 3 loadEnd runs.
        /// </summary>
        public void LoadOnceMapCell(List<MapSimpleData> listGrap, MapCtrlEx mapctrl, int index, Type controlType, bool isShow = true, System.Action loadEnd = null)
        {
            if (listGrap.Count <= index)
            {
                if (loadEnd != null)
                {
                    loadEnd();
                }
                return;
            }
            UiMessageBag messageBag = new UiMessageBag(WorkStationMsgId.PREDEFINED_GROUP_GET_CELL, m_TcpCom.TopLevelServerNO, MsgProperty.None, false);
            messageBag.MessageData.Add(s_NameObject.ClassId);
            messageBag.MessageData.Add(s_NameObject.Id);
            messageBag.MessageData.Add(listGrap[index].MapBindingCellData);
            messageBag.MessageData.Add(listGrap[index].IndexID);
            m_TcpCom.SendMessageBag(messageBag, delegate (UiServerTcpCommunication tempTcpcom, UiMessageBag msgResponse, UiMessageBag msgRequest)
            {
                if (msgResponse != null && ResultCodeEnumJudgeHelper.IsSucceeded(msgResponse.Head.ErrorCode))
                {
                    if (msgResponse.MessageData.Count == 4)
                    {
                        if (s_NameObject.ClassId != (UiClassID)msgResponse.MessageData[0] || s_NameObject.Id != (int)msgResponse.MessageData[1])
                        {
                            return;
                        }
                        List<object> param = msgResponse.MessageData[3] as List<object>;
                        if (param != null)
                        {
                            loadCellData(mapctrl, param, controlType);
                            if (param.Count == 4)
                            {
                                // Caching happens only for complete four-value replies, so the
                                // cache never stores a half-described cell.
                                CacheMapData.SaveCacheCellData(s_NameObject, m_TcpCom.RemoteStringMachineCode, listGrap[index], param[2] as byte[]);
                            }
                        }
                        byte[] result = msgResponse.MessageData[2] as byte[];
                        if (result != null)
                        {
                            index++;
                            LoadOnceMapCell(listGrap, mapctrl, index, controlType, isShow, loadEnd);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Draws one cell from a four-value list: IndexID (long), key bytes, cell bytes and edit
        /// time. The cell bytes are copied first. A key that is not available gets a transparent
        /// placeholder that keeps its IndexID. A key whose node and icon exist gets a labelled icon
        /// image. Anything else is decoded by the canvas itself, and a failure is stored in
        /// m_DicFailMapItem for TreeData_NodeAdded to retry.
        /// </summary>
        private void loadCellData(MapCtrlEx mapctrl, List<object> listitem, Type controlType)
        {
            if (listitem == null || listitem.Count != 4)
            {
                return;
            }
            byte[] byteKey = listitem[1] as byte[];
            GraphicItem makitem = new GraphicItem(byteKey);
            byte[] bytes = listitem[2] as byte[];
            m_TestdataBytes = new byte[bytes.Length];
            m_TempListByte.Add(m_TestdataBytes);
            Array.Copy(bytes, m_TestdataBytes, bytes.Length);
            makitem.DateLength = m_TestdataBytes.Length;
            // The node is looked up under the server captured when this load started, not under
            // the current connection.
            UiTreeDataNode uinameobject = ServerManager.GlobalServerManager.TreeData.GetNode(m_topServerId, (UiClassID)makitem.ChildClassID, makitem.ChildID);
            BitmapSource bitSource = null;
            bool ischeckdata = false;
            if (uinameobject != null)
            {
                bitSource = WelneTro.Services.TreeIconsConfigService.GetBitMapImage((int)uinameobject.ObjectInfo.ObjectClassId, uinameobject.StatusIndex, WelneTro.Services.TreeIconInfo.IconSize.Size64);
            }

            else if (!makitem.IsAvailable)
            {
                bitSource = MapCanvas.GetTransparentCanvas();
                ischeckdata = true;

            }


            if (!makitem.IsAvailable)
            {
                MapItemImage mapItem = new MapItemImage(mapctrl.UiMapCanvas);
                mapItem.IndexID = (long)listitem[0];
                mapItem.AddImage(MapCanvas.GetTransparentCanvas());
                mapctrl.UiMapCanvas.LoadData(makitem.GetBytes(), mapItem, m_TestdataBytes);
                return;
            }

            if (uinameobject != null && bitSource != null)
            {
                try
                {
                    MapItemImage image = new MapItemImage(mapctrl.UiMapCanvas);
                    image.AddImage(bitSource);
                    image.IsIcons = true;
                    image.EventMapItemSizeChanage += mapitemImage_EventMapItemSizeChanage;
                    image.IndexID = (long)listitem[0];
                    image.IsSelfDraw = ischeckdata;
                    image = mapctrl.UiMapCanvas.LoadData(makitem.GetBytes(), image, m_TestdataBytes);
                    // State-based icon timing is applied only when this control itself is the
                    // target type, not when loading for the editor, and only if the image has
                    // value/image pairs.
                    if (controlType == this.GetType() && image.GetValueAndImage().Count > 0)
                    {
                        int timetype = TreeStateIconConvert.GetSingleObject().GetValue(uinameobject.ObjectInfo.ObjectClassId, (int)uinameobject.StatusIndex);
                        mapctrl.UiMapCanvas.ChangeKeysItem(makitem.GetStringKey(), null, timetype);
                    }
                    if (uinameobject != null)
                    {
                        image.Label = uinameobject.ObjectInfo.FullName;
                    }
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    // Cells with no tree node are left to the canvas decoder. A null result or an
                    // exception both record the key and bytes once for a later retry.
                    MapItem mapitem = mapctrl.UiMapCanvas.LoadData(makitem.GetBytes(), m_TestdataBytes);
                    if (mapitem == null)
                    {
                        if (!m_DicFailMapItem.ContainsKey(makitem.GetStringKey()))
                        {
                            m_DicFailMapItem.Add(makitem.GetStringKey(), new KeyValuePair<byte[], byte[]>(makitem.GetBytes(), m_TestdataBytes));
                        }
                    }
                    else
                    {
                        mapitem.IndexID = (long)listitem[0];
                    }
                }
                catch
                {
                    if (!m_DicFailMapItem.ContainsKey(makitem.GetStringKey()))
                    {
                        m_DicFailMapItem.Add(makitem.GetStringKey(), new KeyValuePair<byte[], byte[]>(makitem.GetBytes(), m_TestdataBytes));
                    }
                }
            }
        }
        /// <summary>
        /// Fetches every collected object in one GET_TYPESNAMEOBJECT request and applies values to
        /// their cells. Points get their ValueString, and everything else goes through loadOther.
        /// It calls next on every path: a superseded load, an empty list, a failed reply, an empty
        /// result or once all values are applied.
        /// </summary>
        private void BatchLoadNameObjectData(System.Action next, UiObjectIdentity objectty, List<GraphicItem> listObjectData)
        {
            if (s_NameObject.ClassId != objectty.ClassId || s_NameObject.Id != objectty.Id)
            {
                next();
                return;
            }
            if (listObjectData.Count == 0)
            {
                next();
                return;
            }
            // Items are grouped by ChildID, which is also how the returned objects are matched to
            // cells below.
            Dictionary<int, List<GraphicItem>> dicGra = new Dictionary<int, List<GraphicItem>>();
            {
                UiMessageBag messageBag = new UiMessageBag(BaseMessageCmdId.GET_TYPESNAMEOBJECT, m_TcpCom.TopLevelServerNO, MsgProperty.None);
                messageBag.MessageData = new List<object>();
                // Requests every save mode except Database, by removing that flag from All.
                int saveMode = (int)(UiObjectSaveMode.All & ~UiObjectSaveMode.Database);
                messageBag.MessageData.Add(saveMode);
                List<UiObjectIdentity> ltclassid = new List<UiObjectIdentity>();
                foreach (GraphicItem item in listObjectData)
                {
                    var uiobjid = new UiObjectIdentity((UiClassID)item.ChildClassID, item.ChildID);
                    List<GraphicItem> list = null;
                    if (dicGra.TryGetValue(item.ChildID, out list))
                    {
                        list.Add(item);
                        dicGra[item.ChildID] = list;
                    }
                    else
                    {
                        list = new List<GraphicItem>();
                        list.Add(item);
                        dicGra.Add(item.ChildID, list);
                    }

                    ltclassid.Add(uiobjid);
                }
                messageBag.MessageData.Add(ltclassid);
                m_TcpCom.SendMessageBag(messageBag, delegate (UiServerTcpCommunication tcpcom, UiMessageBag getResopseObject, UiMessageBag requestMsg)
                {
                    if (getResopseObject == null || ResultCodeEnumJudgeHelper.IsFailed(getResopseObject.Head.ErrorCode))
                    {
                        next();
                        return;
                    }
                    if (getResopseObject.MessageData.Count < 0 || ((List<UiNameObject>)getResopseObject.MessageData[1]).Count == 0)
                    {
                        next();
                        return;
                    }
                    List<UiNameObject> uinameobject = getResopseObject.MessageData[1] as List<UiNameObject>;
                    foreach (UiNameObject item in uinameobject)
                    {
                        List<GraphicItem> itemlist = null;
                        if (dicGra.TryGetValue(item.Id, out itemlist))
                        {
                            foreach (GraphicItem gra in itemlist)
                            {
                                if (UiNameObject.IsDerivedFrom(item.ObjectClassId, UiClassID.CID_UiDevicePoint) ||
                                    UiNameObject.IsDerivedFrom(item.ObjectClassId, UiClassID.CID_UiAlarmClass))
                                {
                                    if (UiNameObject.IsDerivedFrom(item.ObjectClassId, UiClassID.CID_UiDevicePoint))
                                    {
                                        UiDevicePoint uiDevicePoint = item as UiDevicePoint;
                                        DevicePoint devPoint = new DevicePoint();
                                        devPoint = getPointValue(uiDevicePoint, devPoint);
                                        try
                                        {
                                            MapCtrl.UiMapCanvas.SetBindingData(gra.GetStringKey(), devPoint.DeviceData);
                                            continue;
                                        }
                                        catch (Exception)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        loadOther(item, gra);
                                    }

                                }
                                else
                                {
                                    loadOther(item, gra);
                                }


                            }
                        }
                    }
                    next();
                });
            }
        }

        /// <summary>
        /// Routes one cell of the chain. Device points and cells of other classes are collected for
        /// the batch request. An alarm class bound to an alarm is set immediately to 1 when
        /// AlarmManager counts any active alarm of that class on the device under m_topServerId,
        /// otherwise to 0; a count of 2 gives 1. A superseded load simply passes on to next.
        /// </summary>
        private void loadNameObjectData(System.Action next, GraphicItem graphicItems, UiObjectIdentity objectty, List<GraphicItem> listObjectData)
        {
            if (s_NameObject.ClassId != objectty.ClassId || s_NameObject.Id != objectty.Id)
            {
                next();
                return;
            }
            UiClassID classid = (UiClassID)graphicItems.ChildClassID;
            if (UiNameObject.IsDerivedFrom(classid, UiClassID.CID_UiDevicePoint) ||
                UiNameObject.IsDerivedFrom(classid, UiClassID.CID_UiAlarmClass))
            {
                if (UiNameObject.IsDerivedFrom(classid, UiClassID.CID_UiDevicePoint))
                {
                    listObjectData.Add(graphicItems);
                    next();
                    return;
                }
                else if (UiNameObject.IsDerivedFrom((UiClassID)graphicItems.ChildClassID, UiClassID.CID_UiAlarmClass)
                    && UiNameObject.IsDerivedFrom((UiClassID)graphicItems.AttributeClassID, UiClassID.CID_UiAlarm))
                {
                    int state = AlarmService.AlarmManager.GetDeviceAlarmClassCount(m_topServerId, graphicItems.ChildID, graphicItems.AttributeID);
                    UiAlarm alarm = new UiAlarm();
                    int type;
                    if (state > 0)
                    {
                        type = 1;
                    }
                    else
                    {
                        type = 0;
                    }

                    try
                    {
                        MapCtrl.UiMapCanvas.SetBindingData(graphicItems.GetStringKey(), type);
                    }
                    catch (Exception)
                    {
                    }
                    if (next != null)
                    {
                        next();
                        return;
                    }
                }

                else if (next != null)
                {
                    listObjectData.Add(graphicItems);
                    next();
                    return;
                }
            }
            else
            {
                listObjectData.Add(graphicItems);
                if (next != null)
                {
                    next();
                }
            }

        }

        /// <summary>
        /// Always outputs 0 for bufInt and the string's character count for stringCount.
        /// </summary>
        private void formatStringToInt(string value, out double bufInt, out int stringCount)
        {
            double buf = 0;
            bufInt = buf;
            stringCount = value.ToCharArray().Length;
        }

        /// <summary>
        /// Applies a property value from the object's property table: class to (property ID to
        /// value). Alarm-class objects are looked up under CID_UiAlarmClass. A found property ID
        /// sets the cell to its value. A missing one removes the recorded person-area items for
        /// group pictures and sets the cell to 0 for other classes. Example: table {X: {5: "abc"}}
        /// gives "abc" for attribute 5 and 0 for attribute 6.
        /// </summary>
        private void loadOther(UiNameObject obj, GraphicItem gra)
        {
            UiNameObject nameobj = obj;
            UiNameObjectProperty property = nameobj.NameObjectProperty;

            Dictionary<UiClassID, Dictionary<int, object>> dicobjprperty = property.GetObjectProperty();
            if (dicobjprperty == null || dicobjprperty.Count == 0)
            {
                return;
            }

            Dictionary<int, object> propertydata = null;
            UiClassID type = nameobj.ObjectClassId;
            if (UiNameObject.IsDerivedFrom(nameobj.ObjectClassId, UiClassID.CID_UiAlarmClass))
            {
                type = UiClassID.CID_UiAlarmClass;
            }
            if (dicobjprperty.TryGetValue(type, out propertydata))
            {
                object value;
                if (propertydata.TryGetValue(gra.AttributeID, out value))
                {
                    UiObjectPropertyStuct uiobjpropertystruct = new UiObjectPropertyStuct();
                    uiobjpropertystruct.PropertyValue = value;
                    try
                    {
                        MapCtrl.UiMapCanvas.SetBindingData(gra.GetStringKey(), value);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    if (nameobj.ObjectClassId == UiClassID.CID_UiGroupPicture)
                    {
                        Dictionary<int, List<MapItem>> dicmapitems;
                        if (m_dicPersonArea.TryGetValue(gra.GetStringKey(), out dicmapitems))
                        {
                            foreach (KeyValuePair<int, List<MapItem>> item in dicmapitems)
                            {
                                foreach (MapItem mapitem in item.Value)
                                {
                                    MapPersonItem guigeItem = mapitem as MapPersonItem;
                                    if (guigeItem != null)
                                    {
                                        guigeItem.PersonArea.ListMapPersonItem.Remove(guigeItem);
                                        foreach (KeyValuePair<string, MapCustomizeText> items in guigeItem.DicPropTextCell)
                                        {
                                            MapCtrl.UiMapCanvas.Children.Remove(items.Value);
                                        }
                                    }
                                    MapCtrl.UiMapCanvas.Children.Remove(mapitem);
                                }
                            }
                        }
                        m_dicPersonArea.Remove(gra.GetStringKey());
                    }
                    else
                    {
                        MapCtrl.UiMapCanvas.SetBindingData(gra.GetStringKey(), 0);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the point's display string into DeviceData; a null point leaves DeviceData unset.
        /// </summary>
        private static DevicePoint getPointValue(UiDevicePoint uiDevicePoint, DevicePoint devPoint)
        {
            if (uiDevicePoint != null)
            {
                devPoint.DeviceData = uiDevicePoint.ValueString;
            }
            return devPoint;
        }

        /// <summary>
        /// Reads MapConfig.xml and applies its options to mMapCtrl. FontColor is "R,G,B" with alpha
        /// forced to 255. The other attributes are integers, where nonzero means true. A missing or
        /// unparsable value returns early and leaves the current options in place. A missing or
        /// unreadable file, or a missing MapText element, lands in the catch instead. Example:
        /// FontColor="255,0,0" IsVisable="1" IsJump="0" IsExt="0" gives red, visible text with jump
        /// and ext off.
        /// </summary>
        public void LoadXml()
        {
            string folder = UiServices.Path.ConfigPath;
            string fullfilename = Path.Combine(folder, mConfigFileName);
            if (File.Exists(fullfilename))
            {
                // Clears read-only and similar attributes, since opening a read-only file for
                // ReadWrite would throw.
                File.SetAttributes(fullfilename, FileAttributes.Normal);
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                // OpenOrCreate creates an empty file when none exists. Loading it throws, so the
                // catch below writes a file with defaults.
                using (FileStream s = new FileStream(fullfilename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    doc.Load(s);
                }
                XmlElement root = doc.DocumentElement;
                XmlNode node = root.SelectSingleNode("MapText");
                string fontcolor = string.Empty;
                if (node.Attributes["FontColor"] != null)
                {
                    fontcolor = node.Attributes["FontColor"].Value;
                }
                string isvisable = string.Empty;
                if (node.Attributes["IsVisable"] != null)
                {
                    isvisable = node.Attributes["IsVisable"].Value;
                }
                string isjump = string.Empty;
                if (node.Attributes["IsJump"] != null)
                {
                    isjump = node.Attributes["IsJump"].Value;
                }
                string isExt = string.Empty;
                if (node.Attributes["IsExt"] != null)
                {
                    isExt = node.Attributes["IsExt"].Value;
                }
				// IsEffect and IsShowToolTips fall back to "0" when absent; the other attributes
				// must be present or the method returns early.
				string isEffert="0";
                if (node.Attributes["IsEffect"] != null)
                {
                    isEffert = node.Attributes["IsEffect"].Value;
                }

                string isShowToolTips = "0";
                if (node.Attributes["IsShowToolTips"] != null)
                {
                    isShowToolTips = node.Attributes["IsShowToolTips"].Value;
                }

				string[] argb = fontcolor.Split(new char[] { ',' });
				if (argb.Length < 3)
				{
					return;
				}
				byte a;
				byte b;
				byte c;
				if (!byte.TryParse(argb[0], out a) || !byte.TryParse(argb[1], out b) || !byte.TryParse(argb[2], out c))
				{
					return;
				}
				Color color = new Color
				{
					R = a,
					G = b,
					B = c,
					A = 255
				};
				int visablenumber;
				if (!int.TryParse(isvisable, out visablenumber))
				{
					return;
				}
				int jumptype;
				if (!int.TryParse(isjump, out jumptype))
				{
					return;
				}
				int ext;
				if (!int.TryParse(isExt, out ext))
				{
					return;
				}
				int effect = 0;
				if (!int.TryParse(isEffert, out effect))
				{
					return;
				}

                int showToolTipsInt = 0;
                if (!int.TryParse(isShowToolTips, out showToolTipsInt))
                {
                    return; 
                }

                mMapCtrl.MapItemTextColor = new SolidColorBrush(color);
				mMapCtrl.IsVisableText = Convert.ToBoolean(visablenumber);
				mMapCtrl.IsJump = Convert.ToBoolean(jumptype);
				mMapCtrl.IsExt = Convert.ToBoolean(ext);
				mMapCtrl.IsEffect = Convert.ToBoolean(effect);
                mMapCtrl.IsShowToolTips = Convert.ToBoolean(showToolTipsInt);

			}
			catch
			{
				// The catch resets text colour, visibility, jump and ext only. SaveXml then writes
				// these together with the current IsEffect and IsShowToolTips values.
				mMapCtrl.MapItemTextColor = Brushes.Black;
				mMapCtrl.IsVisableText = true;
				mMapCtrl.IsJump = true;
				mMapCtrl.IsExt = false;
				SaveXml();
			}
		}

        /// <summary>
        /// Rebuilds MapConfig.xml from the current mMapCtrl options and overwrites the file. A null
        /// text brush is written as black. Flags are written as 1 or 0, the format LoadXml parses.
        /// Example: red, visible text with jump off gives FontColor="255,0,0" IsVisable="1"
        /// IsJump="0".
        /// </summary>
        public void SaveXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Config");
            XmlElement node = doc.CreateElement("MapText");

            XmlAttribute fontcolor = doc.CreateAttribute("FontColor");
            XmlAttribute isvisable = doc.CreateAttribute("IsVisable");
            XmlAttribute isjump = doc.CreateAttribute("IsJump");
            XmlAttribute isExt = doc.CreateAttribute("IsExt");
            XmlAttribute isEffect = doc.CreateAttribute("IsEffect");
            XmlAttribute isshowToolTips = doc.CreateAttribute("IsShowToolTips");

            SolidColorBrush solidcolorbrush = mMapCtrl.MapItemTextColor;
            Color solidcolor = Colors.Black;
            if (solidcolorbrush != null)
            {
                solidcolor = solidcolorbrush.Color;
            }
            fontcolor.Value = string.Format("{0},{1},{2}", solidcolor.R, solidcolor.G, solidcolor.B);
            isvisable.Value = Convert.ToInt32(mMapCtrl.IsVisableText).ToString();
            isjump.Value = Convert.ToInt32(mMapCtrl.IsJump).ToString();
            isExt.Value = Convert.ToInt32(mMapCtrl.IsExt).ToString();
            isEffect.Value = Convert.ToInt32(mMapCtrl.IsEffect).ToString();
            isshowToolTips.Value = Convert.ToInt32(mMapCtrl.IsShowToolTips).ToString();

            node.Attributes.Append(isjump);
            node.Attributes.Append(isExt);
            node.Attributes.Append(fontcolor);
            node.Attributes.Append(isvisable);
            node.Attributes.Append(isEffect);
            node.Attributes.Append(isshowToolTips);

            root.AppendChild(node);
            doc.AppendChild(root);

            string folder = UiServices.Path.ConfigPath;
            doc.Save(Path.Combine(folder, mConfigFileName));
        }

        /// <summary>
        /// The XAML map element; every load and handler in this control targets it unless an
        /// editor's map is passed in.
        /// </summary>
        public MapCtrlEx MapCtrl
        {
            get { return mMapCtrl; }
        }

        /// <summary>
        /// When a tree node's status icon changes and some map item is bound to that node, the
        /// item's image is replaced by the new 64-pixel icon. Alarm-plan classes also get a timing
        /// value from TreeStateIconConvert, while all others pass -1. Canvas errors are swallowed.
        /// </summary>
        void TreeIconsConfigService_TreeDataNodeStatusChanged(object sender, TreeDataNodeIconChangedEventArgs e)
        {
            GraphicItem graitem = new GraphicItem();
            graitem.ChildClassID = (int)e.DataNode.ObjectInfo.ObjectClassId;
            graitem.ChildID = e.DataNode.ObjectInfo.Id;
            if (mMapCtrl.UiMapCanvas.IsMapItemKey(graitem.GetStringKey()))
            {
                BitmapSource bitSource = WelneTro.Services.TreeIconsConfigService.GetBitMapImage((int)e.DataNode.ObjectInfo.ObjectClassId, e.NameObjectStatusIndex, WelneTro.Services.TreeIconInfo.IconSize.Size64);

                if (bitSource != null)
                {
                    try
                    {
                        if (!UiNameObject.IsDerivedFrom((UiClassID)graitem.ChildClassID, UiClassID.CID_UiAlarmPlan))
                        {
                            mMapCtrl.UiMapCanvas.ChangeKeysItem(graitem.GetStringKey(), bitSource, -1);
                        }
                        else
                        {
                            int timetype = TreeStateIconConvert.GetSingleObject().GetValue((UiClassID)graitem.ChildClassID, (int)e.NameObjectStatusIndex);
                            mMapCtrl.UiMapCanvas.ChangeKeysItem(graitem.GetStringKey(), bitSource, timetype);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Every press first closes the tooltip. A right click rebuilds the context menu for the
        /// item under the pointer. A left double click on a customized cell opens its simple-map
        /// window, and on any other bound item except text it jumps to the item's node in the tree
        /// view.
        /// </summary>
        private void UiMapCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_ToolDescription != null && m_ToolDescription.IsOpen)
            {
                m_ToolDescription.IsOpen = false;
            }

            MapItem mapitem = GetMapItem(mMapCtrl.UiMapCanvas.HitItems, null);
            if (e.RightButton == MouseButtonState.Pressed)
            {
                // Empty spot with editing allowed: a fresh menu holding only Edit.
                if (mapitem == null && IsShowMapEditMenu)
                {
                    MapCtrl.ContextMenu = new ContextMenu();
                    MenuItem editmap = new MenuItem { Header = MultiLanguageHelper.GetMultiLanguage("Common.Edit") };
                    MapCtrl.ContextMenu.Items.Add(editmap);
                    editmap.Click += EditMap_MouseButtonDown;
                }
                else if (mapitem != null && mapitem.Key != null)
                {
                    GraphicItem graItem = new GraphicItem();
                    graItem.GetStringToStruct(mapitem.Key);
                    BaseMapMenu m_BaseMapMenu = new BaseMapMenu(m_TcpCom, m_TcpCom.TopLevelServerNO, graItem.ChildClassID, graItem.ChildID);
                    if (MapCtrl.ContextMenu != null)
                    {
                        MapCtrl.ContextMenu.Items.Clear();
                    }

                    if (m_ParentType == null)
                    {
                        FrameworkElement fe = this.Parent as FrameworkElement;
                        while (fe != null && !(fe is BaseTabWindow))
                        {
                            fe = fe.Parent as FrameworkElement;
                        }
                        if (fe != null)
                        {
                            m_ParentType = fe.GetType();
                        }
                    }
                    if (m_ParentType == null)
                    {
                        m_ParentType = this.GetType();
                    }
                    MapCtrl.ContextMenu = m_BaseMapMenu.GetClassMenu((UiClassID)graItem.ChildClassID, m_ParentType);
                    if (m_ParentType != this.GetType())
                    {
                        if (MapCtrl.ContextMenu == null || MapCtrl.ContextMenu.Items.Count == 0)
                        {
                            m_ParentType = this.GetType(); MapCtrl.ContextMenu = m_BaseMapMenu.GetClassMenu((UiClassID)graItem.ChildClassID, m_ParentType);
                        }
                    }

                    ContextMenu contextmenu = MapCtrl.ContextMenu;
                    if (contextmenu != null)
                    {
                        if (!contextmenu.HasItems)
                        {
                            contextmenu.Visibility = Visibility.Collapsed;
                        }
                    }
                    // The simple-map entry is added only for classes derived from
                    // CID_UiGeneralWindowsTerminalSet or CID_UiDevicePoint that derive from
                    // neither CID_UiTreeNodeTypeID nor CID_UiPosItsNode.
                    if ((!UiNameObject.IsDerivedFrom((UiClassID)(graItem.ChildClassID), UiClassID.CID_UiGeneralWindowsTerminalSet) &&
                        !UiNameObject.IsDerivedFrom((UiClassID)(graItem.ChildClassID), UiClassID.CID_UiDevicePoint)) ||
                        UiNameObject.IsDerivedFrom((UiClassID)(graItem.ChildClassID), UiClassID.CID_UiTreeNodeTypeID) ||
                        UiNameObject.IsDerivedFrom((UiClassID)(graItem.ChildClassID), UiClassID.CID_UiPosItsNode))
                    {
                        return;
                    }
                    // A separator is added only when the last menu entry is not already one, so
                    // entries are never separated twice.
                    if (contextmenu.HasItems && !(contextmenu.Items[contextmenu.Items.Count - 1] is Separator))
                    {
                        contextmenu.Items.Add(new Separator());
                    }
                    MenuItem addMenu = new MenuItem();
                    addMenu.Header = MultiLanguageHelper.GetMultiLanguage("ShowMapControl.ShowSimpleMap", this);
                    addMenu.Tag = "";
                    // For a node in the tree that is not a device point, only alarm-class nodes do
                    // anything: they open the simple view if the item has ExtData, and report that
                    // no simple map exists otherwise. For a key with no tree node, the object is
                    // fetched as a device point and its parent device's node opens the simple
                    // view.
                    addMenu.Click += delegate (object obj, RoutedEventArgs even)
                    {
                        GraphicItem graitem = new GraphicItem();
                        graitem.GetStringToStruct(mapitem.Key);
                        UiTreeDataNode treeDataNode = FocuseTreeNode.Tree.GetNode(m_TcpCom.TopLevelServerNodeID, (UiClassID)graitem.ChildClassID, graitem.ChildID);
                        if (FocuseTreeView != null && treeDataNode != null && !UiNameObject.IsDerivedFrom(treeDataNode.ObjectInfo.ObjectClassId, UiClassID.CID_UiDevicePoint))
                        {
                            if (UiNameObject.IsDerivedFrom(treeDataNode.ObjectInfo.ObjectClassId, UiClassID.CID_UiAlarmClass))
                            {
                                if (mapitem.ExtData != null && mapitem.ExtData.Length > 0)
                                {
                                    LoadSimpleView(mapitem, new UiObjectIdentity(treeDataNode.ObjectInfo.ObjectClassId, treeDataNode.ObjectInfo.Id));
                                }
                                else
                                {
                                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ShowMapControl.NoneSimpleMap", this));
                                }

                            }
                        }
                        else if (treeDataNode == null)
                        {
                            SyvoRo.Data.UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiDevicePoint>(m_TcpCom, m_TcpCom.TopLevelServerNO, (UiClassID)graitem.ChildClassID, graitem.ChildID, delegate (UiDevicePoint subobjectdata)
                            {
                                if (subobjectdata != null)
                                {
                                    treeDataNode = FocuseTreeNode.Tree.GetDeviceNode(FocuseTreeNode.TopLevelServerNodeID, subobjectdata.ParentDeviceID);
                                    if (treeDataNode == null)
                                    {
                                        return;
                                    }
                                    LoadSimpleView(mapitem, new UiObjectIdentity(treeDataNode.ObjectInfo.ObjectClassId, treeDataNode.ObjectInfo.Id));
                                }
                            });
                        }
                    };
                    contextmenu.Items.Add(addMenu);
                }
                else if (IsShowMapEditMenu)
                {
                    if (MapCtrl.ContextMenu != null)
                    {
                        MapCtrl.ContextMenu.Items.Clear();
                    }
                    MenuItem editmap2 = new MenuItem { Header = MultiLanguageHelper.GetMultiLanguage("Common.Edit") };
                    MapCtrl.ContextMenu.Items.Add(editmap2);
                    editmap2.Click += EditMap_MouseButtonDown;
                }
                else
                {
                    // No item with editing off, or a keyless item with editing off: no context
                    // menu at all.
                    MapCtrl.ContextMenu = null;
                }
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Text items are ignored. A customized cell takes its ExtData from its parent and
                // a base cell uses its own. Bytes 4–7 of ExtData, read by BitConverter in machine
                // byte order, are the ID of the simple-map template. The template, then the point
                // and then the point's parent device node are fetched before the window opens
                // modally.
                if (e.ClickCount == 2)
                {
                    if (mapitem != null && !(mapitem is MapCustomizeText))
                    {
                        GraphicItem graItem = new GraphicItem();
                        graItem.GetStringToStruct(mapitem.Key);
                        UiTreeDataNode treeDataNode = FocuseTreeNode.Tree.GetNode(m_TcpCom.TopLevelServerNodeID, (UiClassID)graItem.ChildClassID, graItem.ChildID);
                        if (mapitem is MapCustomizeBaseCell || mapitem is MapCustomizeCell)
                        {
                            byte[] extData = null;
                            if (mapitem is MapCustomizeCell)
                            {
                                extData = ((MapCustomizeCell)mapitem).Parent.ExtData;
                            }
                            else if (mapitem is MapCustomizeBaseCell)
                            {
                                extData = mapitem.ExtData;
                            }
                            if (extData == null || extData.Length == 0)
                            {
                                return;
                            }
                            int identity = BitConverter.ToInt32(extData, 4);
                            UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiSimpleMapTemplateFileObject>(m_TcpCom, m_TcpCom.TopLevelServerNO,
                                UiClassID.CID_UiSimpleMapTemplateFile, identity, delegate (UiSimpleMapTemplateFileObject objectdata)
                            {

                                if (objectdata != null)
                                {
                                    UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiDevicePoint>(m_TcpCom, m_TcpCom.TopLevelServerNO, (UiClassID)graItem.ChildClassID, graItem.ChildID, delegate (UiDevicePoint subobjectdata)
                                    {
                                        if (subobjectdata != null)
                                        {
                                            treeDataNode = FocuseTreeNode.Tree.GetDeviceNode(m_TcpCom.TopLevelServerNodeID, subobjectdata.ParentDeviceID);
                                            if (treeDataNode == null)
                                            {
                                                return;
                                            }
                                            ShowCustomSimplenessWin win = new ShowCustomSimplenessWin();
                                            ShowCustomSimplenessControl simple = new ShowCustomSimplenessControl(m_TcpCom, treeDataNode.ObjectInfo.ObjectClassId, treeDataNode.ObjectInfo.Id, identity, this);
                                            simple.LoadCellExtData(extData);
                                            win.SimplenessControl = simple;
                                            win.ShowDialog();
                                        }
                                    });
                                }
                                else
                                {
                                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ShowMapControl.NoneSimpleMap", this));
                                }
                            }, UiObjectSaveMode.DesignFile);
                        }
                        else
                        {
                            // Jumps to the item's node. The node is brought into view and
                            // activated with the focused map identity as its parameter, then
                            // selected and scrolled to. Recorded person areas are cleared, and the
                            // zoom-in effect plays when enabled. Any exception from the tree view
                            // is swallowed.
                            if (FocuseTreeView != null && treeDataNode != null)
                            {
                                try
                                {
                                    FocuseTreeView.BringTreeNodeIntoView(treeDataNode);
                                    WelneTro.TreeView.Tree.UiTreeListNode viewnode = FocuseTreeView.GetViewNodeByDataNode(treeDataNode);
                                    List<object> listobj = new List<object>();
                                    listobj.Add(new UiObjectIdentity() { ClassId = m_FocuseObjectIdentity.ClassId, Id = m_FocuseObjectIdentity.Id });
                                    viewnode.SetIsActive(true);
                                    viewnode.TreeListView.SetActiveNode(viewnode, listobj);
                                    viewnode.IsSelected = true;

                                    m_dicPersonArea.Clear();
                                    FocuseTreeView.ScrollIntoView(viewnode);

                                    if (MapCtrl.IsEffect)
                                    {
                                        skipEffect();
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the simple-map window for identity. A MapCustomizeCell takes ExtData from its
        /// parent, other items use their own. At least 8 bytes are required, and bytes 4–7 give the
        /// template ID; on a little-endian machine 0A 00 00 00 there means template 10. The
        /// template is fetched from the design file, and a missing template shows the same "no
        /// simple map" message as short ExtData.
        /// </summary>
        private void LoadSimpleView(MapItem mapitem, UiObjectIdentity identity)
        {
            byte[] bytes;
            if (mapitem is MapCustomizeCell)
            {
                bytes = ((MapCustomizeCell)mapitem).Parent.ExtData;
            }
            else
            {
                bytes = mapitem.ExtData;
            }
            if (bytes == null || bytes.Length < 8)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ShowMapControl.NoneSimpleMap", this));
                return;
            }
            int nameObjectId = BitConverter.ToInt32(bytes, 4);
            UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiSimpleMapTemplateFileObject>(m_TcpCom, m_TcpCom.TopLevelServerNO,
                UiClassID.CID_UiSimpleMapTemplateFile, nameObjectId, delegate (UiSimpleMapTemplateFileObject objectdata)
                {
                    if (objectdata != null)
                    {
                        ShowCustomSimplenessWin win = new ShowCustomSimplenessWin();
                        ShowCustomSimplenessControl simple = new ShowCustomSimplenessControl(m_TcpCom, identity.ClassId, identity.Id, nameObjectId, this);
                        simple.LoadCellExtData(bytes);
                        win.SimplenessControl = simple;
                        win.ShowDialog();
                    }
                    else
                    {
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ShowMapControl.NoneSimpleMap", this));
                    }
                }, UiObjectSaveMode.DesignFile);
        }

        /// <summary>
        /// 跳转时的光效
        /// </summary>
        private void skipEffect()
        {
            // Margin shrinks from 200 on every side to 0 over 500 ms, so the map appears to grow
            // from its centre into place. Border.MarginProperty is the shared FrameworkElement
            // margin property, so it animates this control.
            ThicknessAnimation showAnimation = new ThicknessAnimation(
                        new Thickness(200, 200, 200, 200), new Thickness(0), TimeSpan.FromMilliseconds(500));
            this.BeginAnimation(Border.MarginProperty, showAnimation);
        }

        /// <summary>
        /// 得到定的图元
        /// </summary>
        /// <param name="mapItems"></param>
        /// <param name="classId"></param>
        /// <returns></returns>
        public MapItem GetMapItem(List<MapItem> mapItems, UiClassID? classId)
        {
            // Picks one item from those under the pointer. With none it returns null, and with one
            // it returns that item. With several, the first item in list order wins that either
            // has a non-zero ChildID or derives from classId. If classId is null, the first item
            // that is not a group picture also wins. If none qualifies, the first item is
            // returned. Example with classId null: a group picture with ChildID 0, then a label
            // with ChildID 0, then an icon with ChildID 12; the label wins.
            if (mapItems == null || mapItems.Count == 0)
            {
                return null;
            }
            MapItem businessMapItem = null;
            if (mapItems.Count == 1)
            {
                return mapItems[0];
            }
            else if (mapItems.Count > 0)
            {
                foreach (MapItem item in mapItems)
                {
                    //业务对象
                    GraphicItem gra = new GraphicItem();
                    gra.GetStructBytes(item.Key);
                    if ((classId.HasValue && UiNameObject.IsDerivedFrom((UiClassID)gra.ChildClassID, classId.Value)) || gra.ChildID != 0)
                    {
                        if (businessMapItem != null)
                        {
                            break;
                        }
                        businessMapItem = item;
                        break;
                    }
                    else if (classId == null && gra.ChildClassID != (int)UiClassID.CID_UiGroupPicture && gra.ChildClassID != (int)UiClassID.CID_UiGroupPictureEx)
                    {
                        if (businessMapItem != null && gra.AttributeClassID != 0)
                        {
                            break;
                        }
                        businessMapItem = item;
                        break;
                    }
                }
                if (businessMapItem == null)
                {
                    return mapItems[0];
                }
                return businessMapItem;
            }
            else
            {
                return null;
            }
        }

        #region 自定义控件对应的事件

        private void MouseAction_OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        public UiTreeDataNode FocuseTreeNode
        {
            get { return m_FocuseTreeNode; }
            // Setting a node also sets FocuseObjectIdentity, which clears person areas. It
            // replaces m_TcpCom with the node's main communicator, which may be null, and sends
            // the report-points request if that was not done yet. It does not reload the map; the
            // caller must call LoadNameObject.
            set
            {
                m_FocuseTreeNode = value;
                FocuseObjectIdentity = new UiObjectIdentity(value.ObjectInfo.ObjectClassId, value.ObjectInfo.Id);
                if (m_FocuseTreeNode != null)
                {
                    m_TcpCom = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(m_FocuseTreeNode);
                    if (m_TcpCom != null)
                    {
                        RegisterMessage(m_TcpCom);
                    }
                }
            }
        }
        public UiObjectIdentity FocuseObjectIdentity
        {
            get { return m_FocuseObjectIdentity; }
            // Setting the identity clears recorded person areas but does not load anything;
            // incoming object messages are compared against the new value at once.
            set
            {
                m_dicPersonArea.Clear();
                m_FocuseObjectIdentity = value;
            }
        }

        private UiTreeDataNode m_FocuseTreeNode;

        /// <summary>
        /// 判断background是否有图片
        /// </summary>
        /// <returns></returns>
        public bool IsSetBackground()
        {
            // True only for non-empty canvas background bytes. The grey default image counts as no
            // background, because loadBackDefaluImage clears BackImageBytes.
            byte[] bytes = mMapCtrl.UiMapCanvas.BackImageBytes;
            if (bytes == null || bytes.Length == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 编辑地图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditMap_MouseButtonDown(object sender, RoutedEventArgs e)
        {
            // Without real background bytes and with a SetMapBackImage subscriber, the user is
            // asked to set a background. OK raises the event, and either answer leaves the editor
            // closed. Otherwise the editor opens with the current background.
            UiMessageBox.OKAndCanelEvenTreatment treatment = null;
            var bytes = mMapCtrl.UiMapCanvas.BackImageBytes;
            if (bytes == null || bytes.Length == 0)
            {
                if (SetMapBackImage != null)
                {
                    string msg = MultiLanguageHelper.GetMultiLanguage("ShowMapControl.SetBackImage", this);  //"尚未设置背景图片，是否设置?"
                    string title = MultiLanguageHelper.GetMultiLanguage("Common.MsgBoxTitle.Tip");
                    UiMessageButtons msgbtns = UiMessageButtons.OKAndCancel;
                    if (treatment == null)
                    {
                        treatment = new UiMessageBox.OKAndCanelEvenTreatment((DialogResult result) =>
                        {
                            if (result == DialogResult.OK)
                            {
                                SetMapBackImage(sender, e);
                            }
                        });
                    }
                    UiMessageBox.ShowDialog(msg, title, msgbtns, treatment);
                    return;
                }
            }
            ShowEditMapWindow(mMapCtrl.UiMapCanvas.BackImageBytes);
        }

        /// <summary>
        /// Builds the map editor for the focused object and loads the same map into it through
        /// LoadNameObject. The official-version check runs only when the dialog is shown. Empty
        /// background bytes show a load-failure message, call loadEnd once it is dismissed and
        /// return null. With isshowdialog false, the editor is returned unshown for the caller to
        /// host. The load shares m_bround and s_NameObject with the main map.
        /// </summary>
        public EditeMapControl ShowEditMapWindow(byte[] backImageBytes, Action loadEnd = null,bool isshowdialog = true)
        {
            UiMessageBox.OKAndCanelEvenTreatment treatment = null;
            if (isshowdialog)
            {
                if (!OfficialVersionHelper.IsOfficialVersion())
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("Common.IsOfficialVersion"));
                    return null;
                }
            }
            EditeMapControl editMap = new EditeMapControl();
            editMap.TabTreeData = ServerManager.GlobalServerManager.TreeData.GetNode(m_TcpCom.TopLevelServerNodeID, m_FocuseObjectIdentity.ClassId, m_FocuseObjectIdentity.Id);
            editMap.mMapCtrl.UiMapCanvas.ClearAllItem();
            if (backImageBytes == null || backImageBytes.Length == 0)
            {
                string failLoadMessage = MultiLanguageHelper.GetMultiLanguage("ShowMapControl.FailLoad", this);
                if (treatment == null)
                {
                    treatment = new UiMessageBox.OKAndCanelEvenTreatment((DialogResult result) =>
                                                                         {
                                                                             if (loadEnd != null)
                                                                             {
                                                                                 loadEnd();
                                                                             }
                                                                         });
                }
                UiMessageBox.ShowDialog(failLoadMessage, treatment); return null;
            }
            // Save and editing stay disabled until the load's end callback re-enables them, so a
            // map cannot be saved half loaded.
            editMap.btnSave.IsEnabled = false;
            editMap.IsCanEdit = false;
            // The editor's type as controlType keeps loadCellData from applying state-based icon
            // timing to editor items. No loadBackImage is passed, so m_LoadIdentity is not
            // advanced.
            LoadNameObject(editMap.mMapCtrl, editMap.GetType(), () =>
            {
                if (loadEnd != null)
                {
                    loadEnd();
                }
                editMap.LoadEnd();
                editMap.btnSave.IsEnabled = true;
                editMap.IsCanEdit = true;

            });

          

            // Set right after the load starts. When loading finishes, the actionEnd wrapper in
            // LoadNameObject switches the editor canvas to ShowModel.Back after calling this end
            // callback.
            editMap.mMapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.All);
            BasePopupDialog wizardWin = new BasePopupDialog();
            wizardWin.Header = MultiLanguageHelper.GetMultiLanguage("ShowMapControl.EditEMap", this);
            wizardWin.IsResizable = true;
            wizardWin.Content = editMap;
            wizardWin.Width = Application.Current.MainWindow.ActualWidth;
            wizardWin.Height = Application.Current.MainWindow.ActualHeight;
            wizardWin.WindowState = UiWindowState.Maximized;
            // Finish closes the editor window whether the edit was confirmed or cancelled.
            editMap.Finish = new Action<bool>((bool isOK) =>
            {

                wizardWin.Close();
            });

            if (isshowdialog)
            {
                wizardWin.ShowDialog();
            }
            return editMap;
        }

        public EditeMapControl GetShowEditMapWindow(System.Action loadEnd,bool isshowdialog)
        {
            // Uses the main canvas's current background bytes. With isshowdialog false it skips
            // the official-version check and returns the editor without showing it.
            return ShowEditMapWindow(mMapCtrl.UiMapCanvas.BackImageBytes, loadEnd, isshowdialog);
        }

        #endregion
    }
}
