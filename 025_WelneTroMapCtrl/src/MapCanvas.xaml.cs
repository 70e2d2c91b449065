/*
 * Hosts the map's visuals in a custom child collection and runs a 100 ms frame timer, a one-second
 * heartbeat timer and a tooltip delay timer. Mouse and keyboard input goes first to hit testing
 * and then to the current IMouseAction, which UseDrawMethods picks from the ShowModel. Items are
 * loaded from files, bitmaps or serialized records. LoadData keeps m_BaseCell between calls, so a
 * base cell record must come before the cell records that attach to it. A shared key-to-items
 * dictionary links bound items to data keys. The Save methods write the children back out as
 * paired header and payload byte arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Reflection;
using Microsoft.Win32;
using System.Resources;
using System.Collections;
using System.Windows.Threading;
using System.Threading;
using WelneTro.FlashControl;
using System.Timers;
using System.Security.Cryptography;
using WelneTro.MapCtrl;
using System.Drawing.Imaging;
using System.Windows.Controls.Primitives;
namespace WelneTro.MapCtrl
{
	/// <summary>
	/// Interaction logic for MapCanvas.xaml
	/// </summary>
	public partial class MapCanvas : Canvas
	{
		//绘制完成事件
		public event Action<IMouseAction> DrawOver;

		//删除事件
		public event Action<GraphicItem> DeleteingItem;

		/// <summary>
		/// Lock object taken by the loaders, GetVisualChild, VisualChildrenCount, the frame refresh
		/// and ClearAllItem whenever they read or change m_Children.
		/// </summary>
		private object m_ChildrenLock = new object();
		/// <summary>
		/// Frame timer interval in milliseconds. The same value is passed to each item's Refresh as
		/// the elapsed step.
		/// </summary>
		private int m_iMinRefreshRate = 100;
		/// <summary>
		/// Children owned by this canvas and reported to WPF through GetVisualChild and
		/// VisualChildrenCount. Once a background is loaded it sits at index 0.
		/// </summary>
		private VisualCollection m_Children;
		/// <summary>
		/// Flash hosts added by the loaders. MeasureOverride and ArrangeOverride measure and
		/// arrange them by hand, because this canvas does not use the base Canvas children for
		/// them.
		/// </summary>
		protected List<UiFlashControl> m_FlashList;
		private List<MapItem> m_SelectAreaList;
		/// <summary>
		/// Layout bounds. The default 640x480 matches the MeasureOverride fallback, and both the
		/// background size and SetBackSize overwrite it.
		/// </summary>
		protected Rect m_Bounds = new Rect(0, 0, 640, 480);
		private DispatcherTimer m_FrameTimer;
		private List<DependencyObject> m_HitResultList = new List<DependencyObject>();
		protected MapItemImage m_BackImage;
		private MapCtrlEx m_MapCtrl;
		private ShowModel m_Model;
		private IMouseAction m_MouseAction;
		private PointInfo m_DragAreaPoint;
		private PointInfo m_SelectAreaPoint;
		private MapItem m_DragItem;
		private Size m_DragSz = new Size();
		private MapItem m_SelectItem;
		/// <summary>
		/// Items under the cursor during a move. OnCanvas_MouseLeave sets this to null.
		/// </summary>
		private List<MapItem> m_HitItems;
		private byte[] m_BackImageBytes;
		private bool m_bIsMove;
		private System.Windows.Point m_MoveoffsetZoomPanPt;
		private System.Windows.Point m_MoveoffsetPt;
		private MapEllipse m_Ellipse;
		private Cursor m_HoldCur;
		private Cursor m_DrawAreaCur;
		private List<MapItem> m_SelectMapItems = new List<MapItem>();
		private MapRectangle m_Rectrangle;
		private MapItemArea m_DrawAreaItem;
		private PointInfo m_StartPointInfo;
		private PointInfo m_EndPointInfo;
		private PointInfo m_ChangePointInfo;
		private MapItemArea m_ChangeArea;
		private MapItem m_DeleItem;
		/// <summary>
		/// Backing field of DicUiClassMapItem. It maps a binding key to every item bound to that
		/// key, so several items can share one key.
		/// </summary>
		private Dictionary<string, List<MapItem>> m_Decimal;
		private MapItem m_HitItem;
		private Color m_FontColor;
		public MapItem m_MainSelectItem;
		private MapItem m_MoveItem;
		private Point m_MouseStartPoint;
		private MapItemManage m_MapItemManage;
		/// <summary>
		/// Base cell from the most recent MapCustomizeBaseCell record in LoadData. Later cell
		/// records attach to it, and it is reset once a cell is attached or a different record type
		/// loads.
		/// </summary>
		private MapCustomizeBaseCell m_BaseCell;
		/// <summary>
		/// 获取panel的大小
		/// </summary>
		internal event Func<Size> GetSizeEvent;

		/// <summary>
		/// tooltip的展示事件
		/// </summary>
		public event EventHandler<MapToolTipEventArgs> CellToopTipEvent;

		/// <summary>
		/// 加载模式进来，需要添加额外的参数
		/// </summary>
		public event Action<MapCurveView, GraphicItem> LoadMapCurveViewEvent;

		/// <summary>
		/// 需要重新加载这个device历史数据
		/// </summary>
		public event Action<MapCurveView> ReLoadDevicePointEvent;

		/// <summary>
		/// Delay timer for tooltips. A mouse move restarts it, and when it ticks it checks whether
		/// the cursor has stayed still.
		/// </summary>
		private DispatcherTimer m_ToolTimer;
		private Point m_MouseOnPoint;
		private int m_ToolDelayTime;
		/// <summary>
		/// The timer only exists after this property is set. Until then no tooltip event is raised.
		/// </summary>
		public int ToolDelayTime
		{
			get
			{
				return m_ToolDelayTime;
			}
			set
			{
				m_ToolDelayTime = value;
				if (m_ToolTimer != null)
				{
					m_ToolTimer.Stop();
				}
				// Each set builds a new timer with the new interval and does not start it. The
				// next mouse move starts it.
				m_ToolTimer = new DispatcherTimer();
				m_ToolTimer.Interval = new TimeSpan(0, 0, 0, 0, m_ToolDelayTime);
				m_ToolTimer.Tick += new EventHandler(m_ToolTimer_Tick);
			}
		}

		public List<MapItem> SelectMapItems
		{
			get
			{
				return m_SelectMapItems;
			}
			set
			{
				m_SelectMapItems = value;
			}
		}

		/// <summary>
		/// Hides the base value so callers never get NaN or 0. In both cases it returns 1, which
		/// keeps divisions by the height finite.
		/// </summary>
		public double ActualHeight
		{
			get
			{
				if (double.IsNaN(base.ActualHeight) || base.ActualHeight == 0)
				{
					return 1;
				}
				return base.ActualHeight;
			}
		}

		/// <summary>
		/// Same rule as ActualHeight: NaN or 0 becomes 1.
		/// </summary>
		public double ActualWidth
		{
			get
			{
				if (double.IsNaN(base.ActualWidth) || base.ActualWidth == 0)
				{
					return 1;
				}
				return base.ActualWidth;
			}
		}



		#region 初始化
		/// <summary>
		/// The dictionary, the child collection and the lists must exist before InitializeComponent
		/// and the frame timer start, because the handlers and Refresh read them straight away.
		/// </summary>
		public MapCanvas()
		{
			m_MapItemManage = new MapItemManage();
			DicUiClassMapItem = new Dictionary<string, List<MapItem>>();
			m_Children = new VisualCollection(this);
			m_FlashList = new List<UiFlashControl>();
			m_SelectAreaList = new List<MapItem>();
			// Registers this canvas with the manager so the mouse actions it hands out can find
			// the canvas.
			m_MapItemManage.Register(this);
			InitializeComponent();

			Assembly asy = Assembly.GetExecutingAssembly();

			// The timer ticks from construction onward, but Refresh does nothing until
			// StartRunning sets m_IsRunning.
			StartFrameTimer();
			Initpopue();
		}

		/// <summary>
		/// Stops any earlier timer first, so repeated calls, such as from UseDrawMethods, never
		/// leave two timers driving Refresh.
		/// </summary>
		private void StartFrameTimer()
		{
			StopFrameTimer();
			DispatcherTimer timer = new DispatcherTimer();
			timer.Tick += Refresh;
			timer.Interval = new TimeSpan(0, 0, 0, 0, m_iMinRefreshRate);
			timer.Start();
			m_FrameTimer = timer;
		}

		/// <summary>
		/// Clears the field before unhooking, so a second call sees null and returns at once.
		/// </summary>
		private void StopFrameTimer()
		{
			DispatcherTimer timer = m_FrameTimer;
			m_FrameTimer = null;
			if (null == timer)
			{
				return;
			}
			timer.Tick -= Refresh;
			timer.Stop();
		}

		Popup m_popup;
		TextBlock m_showtxtblock;
		TextBlock m_showTimetxtblock;
		/// <summary>
		/// Builds the popup that ShowCurveViewValue fills. It opens at the mouse position, and
		/// OnCanvas_MouseMove closes it on every move.
		/// </summary>
		private void Initpopue()
		{
			m_popup = new Popup();
			m_popup.Placement = PlacementMode.MousePoint;
			m_popup.AllowsTransparency = true;
			Border border = new Border()
			{
				BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFC4C4C4")),
				BorderThickness = new Thickness(1D),
				CornerRadius = new CornerRadius(2D),
				Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFF9B2"))
			};
			m_popup.Child = border;
			m_showtxtblock = new TextBlock();
			m_showtxtblock.Margin = new Thickness(5);
			m_showTimetxtblock = new TextBlock();
			m_showTimetxtblock.Margin = new Thickness(5);
			StackPanel pane = new StackPanel();
			pane.Children.Add(m_showtxtblock);
			pane.Children.Add(m_showTimetxtblock);
			border.Child = pane;
		}

		/// <summary>
		/// Fires CellToopTipEvent only if the cursor is exactly where the last move left it,
		/// meaning it rested for the whole delay, and only over a hit item. The timer always stops,
		/// so one rest raises at most one event.
		/// </summary>
		private void m_ToolTimer_Tick(object sender, EventArgs e)
		{
			Point stoppoint = Mouse.GetPosition(this);
			if (stoppoint == m_MouseOnPoint)
			{
				if (m_HitItem != null && CellToopTipEvent != null)
				{
					MapToolTipEventArgs args = new MapToolTipEventArgs();
					args.EventSourse = m_HitItem;
					CellToopTipEvent(this, args);
				}
			}
			m_ToolTimer.Stop();
		}
		#endregion
		#region 外部用到的属性


		public ShowModel Model
		{
			get
			{
				return m_Model;
			}
			set
			{
				m_Model = value;
			}
		}

		public MapItem HitItem
		{
			get
			{
				return m_HitItem;
			}
			set
			{
				m_HitItem = value;
			}
		}

		/// <summary>
		/// Sets the label on every item bound to the key. An unknown key changes nothing.
		/// </summary>
		public void ChangeItemLabel(string key, string label)
		{
			List<MapItem> itemList;
			if (DicUiClassMapItem.TryGetValue(key, out itemList))
			{
				foreach (var item in itemList)
				{
					item.Label = label;
				}
			}
		}

		//<summary>
		//字体颜色
		//</summary>
		public Color FontColor
		{
			get { return m_FontColor; }
			// Reassigning each Label to itself runs the label setter again so the text picks up
			// the new colour, and ReDraw then repaints. Customize cells, base cells and curve
			// views are skipped.
			set
			{
				m_FontColor = value;
				foreach (Visual item in this.Children)
				{
					var mitem = item as MapItemImage;
					if (mitem != null && !(mitem is MapCustomizeCell) && !(mitem is MapCustomizeBaseCell) && !(mitem is MapCurveView))
					{
						((MapItem)item).Label = ((MapItem)item).Label;
						((MapItemImage)item).ReDraw();
					}
				}

			}
		}


		private bool m_IsVisablText = false;
		//<summary>
		// 是否显示文字
		//</summary>
		public bool IsVisablText
		{
			get { return m_IsVisablText; }
			// Pushes the flag to every image item except customize cells, base cells and curve
			// views, and redraws each one so the change shows at once.
			set
			{
				m_IsVisablText = value;

				foreach (Visual item in this.Children)
				{
					var mitem = item as MapItemImage;
					if (mitem != null && !(mitem is MapCustomizeCell) && !(mitem is MapCustomizeBaseCell) && !(mitem is MapCurveView))
					{
						((MapItemImage)item).IsShowText = value;
						((MapItemImage)item).ReDraw();
					}
				}
			}
		}

		/// <summary>
		/// 是否开始跳动
		/// </summary>
		private bool m_IsJump = false;
		public bool IsJump
		{
			get { return m_IsJump; }
			// Acts only on a real change, so setting the same value twice does not restart or stop
			// the heartbeat timer again.
			set
			{
				if (m_IsJump != value)
				{
					m_IsJump = value;
					if (m_IsJump)
					{
						startHeartbeat();
					}
					else
					{
						stopHeartbeat();
					}
				}
			}
		}
		//<summary>
		//数据管理
		//</summary>
		public Dictionary<string, List<MapItem>> DicUiClassMapItem
		{
			// Same dictionary object as m_Decimal. The code uses the two names interchangeably.
			get { return m_Decimal; }
			set
			{
				m_Decimal = value;
			}
		}

		//<summary>
		//删除控件
		//</summary>
		public MapItem DeleItem
		{
			get { return m_DeleItem; }
			set { m_DeleItem = value; }
		}
		//<summary>
		//绘制模式
		//</summary>
		public IMouseAction MouseAction
		{
			get { return m_MouseAction; }
			set { m_MouseAction = value; }
		}

		//<summary>
		//绘制椭圆类
		//</summary>
		public MapEllipse Ellipse
		{
			get { return m_Ellipse; }
			set { m_Ellipse = value; }
		}
		//<summary>
		//控制器
		//</summary>
		public MapCtrlEx MapControl
		{
			get { return m_MapCtrl; }
			set { m_MapCtrl = value; }
		}

		//<summary>
		//获取选中记录集合
		//</summary>
		public List<MapItem> SelectAreaList
		{
			get { return m_SelectAreaList; }
			set { m_SelectAreaList = value; }
		 }

		//<summary>
		//获取选中记录集合
		//</summary>
		public List<DependencyObject> HitResultList
		{
			get { return m_HitResultList; }
			set { m_HitResultList = value; }
		}

		//<summary>
		//控制器
		//</summary>
		public MapItemImage BackImage
		{
			get { return m_BackImage; }
			set { m_BackImage = value; }
		}

		//<summary>
		//所有控件的集合
		//</summary>
		public VisualCollection Children
		{
			get { return m_Children; }
		}
		//<summary>
		//拖动的对象
		//</summary>
		public MapItem DragItem
		{
			get { return m_DragItem; }
			set { m_DragItem = value; }
		}
		public Size DragSz
		{
			get { return m_DragSz; }
			set { m_DragSz = value; }
		}
		//<summary>
		//选择的对象
		//</summary>
		public MapItem SelectItem
		{
			get
			{
				return m_SelectItem;
			}
			set
			{
				if (m_SelectItem != value)
				{
					m_SelectItem = value;
				}
			}
		}
		//<summary>
		//独选对象
		//</summary>
		public MapItem MainSelectItem
		{
			get
			{
				return m_MainSelectItem;
			}
			// Keeps exactly one item flagged IsMainSelect: the old item is cleared before the new
			// one is flagged. Assigning null clears the flag without setting a new one.
			set
			{
				if (m_MainSelectItem != null)
				{
					m_MainSelectItem.IsMainSelect = false;
				}
				m_MainSelectItem = value;
				if (m_MainSelectItem != null)
				{
					m_MainSelectItem.IsMainSelect = true;
				}
			}
		}

		//<summary>
		//移动时的点击集合
		//</summary>
		public List<MapItem> HitItems
		{
			get { return m_HitItems; }
			set { m_HitItems = value; }
		}
		//<summary>
		//移动的位置
		//</summary>
		public Point MoveoffsetPt
		{
			get { return m_MoveoffsetPt; }
			set { m_MoveoffsetPt = value; }
		}

		public Point MoveoffsetZoomPanPt
		{
			get { return m_MoveoffsetZoomPanPt; }
			set { m_MoveoffsetZoomPanPt = value; }
		}
		//<summary>
		//是否移动状态
		//</summary>
		public bool IsMove
		{
			get { return m_bIsMove; }
			set { m_bIsMove = value; }
		 }
		//<summary>
		//绘制Area事件
		//</summary>
		public MapItemArea DrawAreaItem
		{
			get { return m_DrawAreaItem; }
			set { m_DrawAreaItem = value; }
		}
		//<summary>
		//多边形选择时带的数据
		//</summary>
		public PointInfo SelectAreaPoint
		{
			get { return m_SelectAreaPoint; }
			set { m_SelectAreaPoint = value; }
		}
		//<summary>
		//多边形Area事件
		//</summary>
		public PointInfo DragAreaPoint
		{
			get { return m_DragAreaPoint; }
			set { m_DragAreaPoint = value; }
		}

		//<summary>
		//绘制矩形
		//</summary>
		public MapRectangle Rectrangle
		{
			get { return m_Rectrangle; }
			set { m_Rectrangle = value; }
		 }
		//<summary>
		//矩形属性
		//</summary>
		public PointInfo StartPointInfo
		{
			get { return m_StartPointInfo; }
			set { m_StartPointInfo = value; }
		 }

		//<summary>
		//矩形属性
		//</summary>
		public PointInfo EndPointInfo
		{
			get { return m_EndPointInfo; }
			set { m_EndPointInfo = value; }
		}
		//<summary>
		//光标位置
		//</summary>
		public Cursor HoldCur
		{
			get { return m_HoldCur; }
			set { m_HoldCur = value; }
		 }
		//<summary>
		//调整大小Item
		//</summary>
		public MapItemArea ChangeArea
		{
			get { return m_ChangeArea; }
			set { m_ChangeArea = value; }
		}

		//<summary>
		//调整大小的点
		//</summary>
		public PointInfo ChangePointInfo
		{
			get { return m_ChangePointInfo; }
			set { m_ChangePointInfo = value; }
		}
		//<summary>
		//背景图Bytes数组
		//</summary>
		public byte[] BackImageBytes
		{
			get { return m_BackImageBytes; }
			set { m_BackImageBytes = value; }
		 }

		/// <summary>
		/// 输出显示倍率比
		/// </summary>
		public double ZoomModulus
		{
			// The scale recorded from the zoom-pan control's ScaleChange. It reads as 1 until
			// OnLoaded finds a MapCtrlEx ancestor.
			get
			{
				if (m_MapCtrl != null)
				{
					return m_ZoomModulus;
				}
				return 1;
			}
		}

		public Point MouseStartPoint
		{
			get { return m_MouseStartPoint; }
			set { m_MouseStartPoint = value; }
		}

		public MapItem MoveItem
		{
			get { return m_MoveItem; }
			set { m_MoveItem = value; }
		}

		/// <summary>
		/// Looks an entry up in the assembly's compiled ".g" resource set. The id is lower-cased
		/// and backslashes become slashes, so "Images\Back.png" is looked up as "images/back.png".
		/// It returns null when the entry is not a Stream.
		/// </summary>
		internal static Stream LoadResourceStream(Assembly assembly, string resId)
		{
			string resName = System.IO.Path.GetFileNameWithoutExtension(assembly.ManifestModule.Name) + ".g";
			ResourceManager resManager = new ResourceManager(resName, assembly);
			return resManager.GetObject(resId.ToLower().Replace('\\', '/')) as Stream;
		}

		/// <summary>
		/// Two passes. Every MapItem child first gets SetShowValue with the key and value. Then
		/// only the items registered under the key get type-specific updates: customize cells and
		/// pie pieces take the value's text, and person areas take the object itself.
		/// </summary>
		public void SetBindingData(string data, object obj)
		{
			List<MapItem> itemList;
			foreach (Visual visual in Children)
			{
				MapItem mapItem = visual as MapItem;
				if (mapItem != null)
				{
					mapItem.SetShowValue(data, obj);
				}
			}
			if (DicUiClassMapItem.TryGetValue(data, out itemList))
			{
				foreach (MapItem item in itemList)
				{
					if (item is MapCustomizeCell)
					{
						((MapCustomizeCell)item).SetObject(obj.ToString());
					}
					else if (item is PiePiece)
					{
						((PiePiece)item).Parent.SetObject(obj.ToString());
					}
					else if (item is MapMainPersonArea)
					{
						((MapMainPersonArea)item).SetData(obj);
					}
				}
			}
		}

		/// <summary>
		/// Adds one person item to every person area registered under the key and returns the
		/// created items through mapitems. The list is empty when the key is unknown or no area has
		/// a PersonArea.
		/// </summary>
		public void SetPersonData(string data, object obj, out List<MapItem> mapitems)
		{
			mapitems = new List<MapItem>();
			List<MapItem> itemList;
			if (DicUiClassMapItem.TryGetValue(data, out itemList))
			{
				foreach (MapItem item in itemList)
				{
					MapMainPersonArea area = item as MapMainPersonArea;
					if (area != null && area.PersonArea != null)
					{
						MapItem personItem = area.PersonArea.AddPersonItem(obj);
						mapitems.Add(personItem);
					}
				}
			}
		}

		public void ChangePersonAreaData(string data, int id, int optype, object obj = null)
		{
			List<MapItem> itemList;
			if (DicUiClassMapItem.TryGetValue(data, out itemList))
			{
				foreach (MapItem item in itemList)
				{
				}
			}
		}

		public MapItemManage CanvasMapItemManage
		{
			get { return m_MapItemManage; }
			set { m_MapItemManage = value; }
		}

		/// <summary>
		/// When a child is removed, the indexes of later children shift. Each group resets its
		/// index, because AddCombination reads groups back through Children[GroupIndex].
		/// </summary>
		protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
		{

			if (visualRemoved != null)
			{
				foreach (Visual item in this.Children)
				{
					MapItemGroup group = item as MapItemGroup;
					if (group != null)
					{
						group.ResetChildGroupIndex();
					}
				}
			}
		}

		/// <summary>
		/// 背景图缩放系数(用来检测控件移动时的缩放系数是否一致)
		/// </summary>
		private double m_ZoomModulus = 1;

		/// <summary>
		/// Stores the zoom-pan scale that ZoomModulus reports.
		/// </summary>
		private void mZoomPanControl_ScaleChange(double obj)
		{
			m_ZoomModulus = obj;
		}

		/// <summary>
		/// Stops both timers when the host window closes, so neither keeps ticking after the window
		/// is gone. The heartbeat timer is also disposed.
		/// </summary>
		private void win_Closed(object sender, EventArgs e)
		{
			if (m_FrameTimer != null)
			{
				m_FrameTimer.Stop();
			}
			m_FrameTimer = null;
			if (m_TimeHeartbeat != null)
			{
				m_TimeHeartbeat.Stop();
				m_TimeHeartbeat.Dispose();
			}
			m_TimeHeartbeat = null;
		}

		private void win_KeyDown(object sender, KeyEventArgs e)
		{
			if (MouseAction != null)
			{
				MouseAction.KeyDown(this, e);
			}
		}

		/// <summary>
		/// Reads the whole file into memory and hands the bytes to the byte-array overload.
		/// </summary>
		public MapItemImage LoadBackImage(string strItemPath)
		{
			FileStream fs = File.OpenRead(strItemPath);
			byte[] bytes = new byte[fs.Length];
			fs.Read(bytes, 0, bytes.Length);
			fs.Close();

			return LoadBackImage(bytes);
		}

		/// <summary>
		/// Keeps the raw bytes in BackImageBytes whether or not decoding works. On success the
		/// background visual goes into slot 0, replacing an earlier background. On failure the
		/// background reference is cleared and null is returned.
		/// </summary>
		public MapItemImage LoadBackImage(byte[] bytes)
		{
			//不管从哪里都可以读出背景图的bytes
			BackImageBytes = bytes;

			MapItemImage back = null;
			MapItemImage itemImage = new MapItemImage(this);
			bool isLoad = false;
			isLoad = itemImage.BytesToImage(bytes);

			#region 替换已经有的背景图还是添加进去
			// BytesToImage returns false when the bytes can't be decoded, and then nothing is
			// inserted.
			if (isLoad)
			{
				itemImage.ReDraw();

				Visual visual = itemImage.GetShowObject();
				if (visual != null)
				{
					lock (m_ChildrenLock)
					{
						// First background: insert at the front so every other item draws above
						// it.
						if (m_BackImage == null)
						{
							Children.Insert(0, visual);
							m_BackImage = itemImage;
						}
						else
						{
							// Later backgrounds replace slot 0 in place, which keeps the other
							// children's indexes and group positions unchanged.
							if (Children.Count > 0)
							{
								Children.RemoveAt(0);
								Children.Insert(0, visual);
							}
						}
					}


					back = itemImage;
				}
			}
			#endregion
			#region 加载背景图不成功不绘制背景.并清空背景图片标志
			if (back != null)
			{
				m_BackImage = back;
				this.InvalidateMeasure();
				if (m_MapCtrl != null && m_MapCtrl.mZoomPanControl != null)
				{
					// Bounds follow the image size only when a zoom-pan control is present.
					// Otherwise MeasureOverride sets them on the next layout pass.
					m_Bounds = new Rect(0, 0, back.ActualWidth, back.ActualHeight);
				}
			}
			else
			{
				lock (m_ChildrenLock)
				{
					if (m_Children.Count > 0)
					{
						m_Children[0] = null;
					}
				}
				m_BackImage = null;
			}
			#endregion
			return back;
		}

		/// <summary>
		/// Resets the bounds to the background size and animates the zoom-pan control to show the
		/// whole background. Without a background it does nothing.
		/// </summary>
		public void ReLoadBack()
		{
			if (m_BackImage != null)
			{
				m_Bounds = new Rect(0, 0, m_BackImage.ActualWidth, m_BackImage.ActualHeight);
				if (m_MapCtrl != null && m_MapCtrl.mZoomPanControl != null)
				{
					m_MapCtrl.mZoomPanControl.AnimatedZoomTo(m_Bounds);
				}
			}
		}

		/// <summary>
		/// Adds a free item from a file. A background must be loaded first, or the method returns
		/// null. The first three bytes decide the kind: "FWS" or "CWS" loads a Flash item, anything
		/// else loads an image. Files of three bytes or fewer give null.
		/// </summary>
		public MapItem LoadMapItem(string strItemPath)
		{
			if (m_BackImage == null)
			{
				return null;
			}

			MapItem item = null;
			// The path is trimmed and upper-cased. The Uri constructor throws for a path that is
			// not absolute.
			strItemPath = strItemPath.Trim().ToUpper();
			Uri uri = new Uri(strItemPath, UriKind.Absolute);
			FileStream fileStream = new FileStream(strItemPath, FileMode.Open, FileAccess.Read);
			if (fileStream != null)
			{
				if (fileStream.Length > 3)
				{
					byte[] strHead = new byte[fileStream.Length];
					// Only the first three bytes are read. They are decoded as ASCII for the
					// header comparison.
					fileStream.Read(strHead, 0, 3);
					string ss = System.Text.Encoding.ASCII.GetString(strHead, 0, 3);
					fileStream.Close();
					if (ss == "FWS" || ss == "CWS")
					{
						MapItemFlash mapItemFlash = new MapItemFlash(this);

						if (mapItemFlash.LoadFile(strItemPath))
						{
							UiFlashControl flash = mapItemFlash.GetShowObject() as UiFlashControl;
							if (flash != null)
							{
								// Flash hosts are pinned to Canvas.Left 0. ArrangeOverride later
								// places them from their Left and Top.
								Canvas.SetLeft(flash, 0);
								lock (m_ChildrenLock)
								{
									Children.Add(flash);
								}
								m_FlashList.Add(flash);
								item = mapItemFlash;
								this.InvalidateMeasure();
							}
						}
					}
					else
					{
						MapItemImage mapItemImage = new MapItemImage(this);
						if (mapItemImage.LoadImage(strItemPath))
						{
							mapItemImage.ReDraw();

							Visual visual = mapItemImage.GetShowObject();
							if (visual != null)
							{
								lock (m_ChildrenLock)
								{
									Children.Add(visual);
								}
								mapItemImage.IsDefaultImage = false;
								item = mapItemImage;

							}
						}
					}
				}
			}
			return item;
		}

		/// <summary>
		/// Same file sniffing as LoadMapItem, but a non-Flash file becomes a MapMainPersonArea
		/// instead of a plain image.
		/// </summary>
		public MapItem LoadMapItemForPersonArea(string strItemPath)
		{
			if (m_BackImage == null)
			{
				return null;
			}

			MapItem item = null;
			strItemPath = strItemPath.Trim().ToUpper();
			Uri uri = new Uri(strItemPath, UriKind.Absolute);
			FileStream fileStream = new FileStream(strItemPath, FileMode.Open, FileAccess.Read);
			if (fileStream != null)
			{
				if (fileStream.Length > 3)
				{
					byte[] strHead = new byte[fileStream.Length];
					fileStream.Read(strHead, 0, 3);
					string ss = System.Text.Encoding.ASCII.GetString(strHead, 0, 3);
					fileStream.Close();
					if (ss == "FWS" || ss == "CWS")
					{
						MapItemFlash mapItemFlash = new MapItemFlash(this);

						if (mapItemFlash.LoadFile(strItemPath))
						{
							UiFlashControl flash = mapItemFlash.GetShowObject() as UiFlashControl;
							if (flash != null)
							{
								Canvas.SetLeft(flash, 0);
								lock (m_ChildrenLock)
								{
									Children.Add(flash);
								}
								m_FlashList.Add(flash);
								item = mapItemFlash;
								this.InvalidateMeasure();
							}
						}
					}
					else
					{
						MapMainPersonArea mapItemImage = new MapMainPersonArea(this);
						if (mapItemImage.LoadImage(strItemPath))
						{
							mapItemImage.ReDraw();

							Visual visual = mapItemImage.GetShowObject();
							if (visual != null)
							{
								lock (m_ChildrenLock)
								{
									Children.Add(visual);
								}
								mapItemImage.IsDefaultImage = false;
								item = mapItemImage;

							}
						}
					}
				}
			}
			return item;
		}

		/// <summary>
		/// Loads like LoadMapItem, then tags the item with the class and object ids. An image is
		/// placed at the given point.
		/// </summary>
		public MapItem AddDataMapItem(string strItemPath, int classID, int objectID, Point point)
		{
			if (m_BackImage == null)
			{
				return null;
			}

			MapItem item = null;
			strItemPath = strItemPath.Trim().ToUpper();
			Uri uri = new Uri(strItemPath, UriKind.Absolute);
			FileStream fileStream = new FileStream(strItemPath, FileMode.Open, FileAccess.Read);
			if (fileStream != null)
			{
				if (fileStream.Length > 3)
				{
					byte[] strHead = new byte[fileStream.Length];
					fileStream.Read(strHead, 0, 3);
					string ss = System.Text.Encoding.ASCII.GetString(strHead, 0, 3);
					fileStream.Close();
					if (ss == "FWS" || ss == "CWS")
					{
						MapItemFlash mapItemFlash = new MapItemFlash(this);

						if (mapItemFlash.LoadFile(strItemPath))
						{
							UiFlashControl flash = mapItemFlash.GetShowObject() as UiFlashControl;
							if (flash != null)
							{
								Canvas.SetLeft(flash, 0);
								lock (m_ChildrenLock)
								{
									Children.Add(flash);
								}
								m_FlashList.Add(flash);
								mapItemFlash.ClassID = classID;
								mapItemFlash.ObjectID = objectID;
								item = mapItemFlash;
								this.InvalidateMeasure();
							}
						}
					}
					else
					{
						MapItemImage mapItemImage = new MapItemImage(this);
						if (mapItemImage.LoadImage(strItemPath))
						{

							mapItemImage.ReDraw();

							// HasItem is checked before the visual is added, so the first item
							// with a given class and object id pair is kept and later ones are not
							// added.
							Visual visual = mapItemImage.GetShowObject();
							// The image is added only when no item on the canvas has the class and
							// object ids yet. Otherwise the method returns null.
							if (visual != null && !mapItemImage.HasItem(classID, objectID))
							{
								lock (m_ChildrenLock)
								{
									Children.Add(visual);
								}
								mapItemImage.ClassID = classID;
								mapItemImage.ObjectID = objectID;
								item = mapItemImage;
								mapItemImage.SetPoint(point, true);

							}
						}
					}
				}
			}
			return item;
		}

		/// <summary>
		/// Finds the first child whose Key and IndexID both match the record, removes its companion
		/// visuals and dictionary entries by type, then removes the child and returns true. Returns
		/// false when nothing matches.
		/// </summary>
		public bool DeleteMapItem(GraphicItem graItem)
		{
			var key = graItem.GetStringKey();
			MapItem item;
			List<MapItem> items;
			for (int i = 0; i < Children.Count; i++)
			{
				item = Children[i] as MapItem;
				if (item != null && item.Key == graItem.GetStringKey() && item.IndexID == graItem.IndexID)
				{
					// A customize cell takes its parent base cell off the canvas with it.
					if (item is MapCustomizeCell)
					{
						if (((MapCustomizeCell)item).Parent != null)
						{
							Children.Remove(((MapCustomizeCell)item).Parent);
						}
					}
					else if (item is MapAutoArrangementItem)
					{
						((MapAutoArrangementItem)item).RemoveAllChild();
					}
					else if (item is MapMainPersonArea)
					{
						((MapMainPersonArea)item).RemoveAllChild();
					}
					if (m_Decimal.TryGetValue(graItem.GetStringKey(), out items))
					{
						items.Remove(item);
						// For a base cell, its customize cells are removed, and for digital types
						// its default cell as well, so no orphan visuals remain.
						if (item is MapCustomizeBaseCell)
						{
							if ((item as MapCustomizeBaseCell).IsDigitalType)
							{
								Children.Remove((item as MapCustomizeBaseCell).DefaultCell);
								items.Remove((item as MapCustomizeBaseCell).DefaultCell);
							}
							foreach (var itemcell in ((MapCustomizeBaseCell)item).CustomizeCellList)
							{
								Children.Remove(itemcell);
							}
						}
						if ((item is MapItemPie) && (item as MapItemPie).ContentItem != null)
						{
							Children.Remove((item as MapItemPie).ContentItem);
						}
					}
					Children.Remove(item);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Replaces an item by deleting the old visual for the record and loading the new data
		/// under the same key bytes.
		/// </summary>
		public void ChanageMapItem(GraphicItem graItem, byte[] dataBytes)
		{
			DeleteMapItem(graItem);
			LoadData(graItem.GetBytes(), dataBytes);
		}

		/// <summary>
		/// Builds a self-drawn image item from a bitmap and registers it under a key made from a
		/// GraphicItem carrying the class and object ids. A background must be loaded first, or the
		/// method returns null.
		/// </summary>
		public MapItem AddDataMapItem(BitmapSource image, int classID, int objectID, Point point, string stringlabel = null)
		{
			if (m_BackImage == null)
			{
				return null;
			}

			MapItem item = null;

			MapItemImage mapItemImage = new MapItemImage(this);

			mapItemImage.AddImage(image);
			mapItemImage.IsSelfDraw = true;
			mapItemImage.Label = stringlabel;
			mapItemImage.ReDraw();

			Visual visual = mapItemImage.GetShowObject();
			if (visual != null)
			{
				lock (m_ChildrenLock)
				{
					Children.Add(visual);
				}
				mapItemImage.ClassID = classID;
				mapItemImage.ObjectID = objectID;
				item = mapItemImage;
				mapItemImage.SetPoint(point, true);
			}

			GraphicItem gItem = new GraphicItem();
			gItem.ChildClassID = classID;
			gItem.ChildID = objectID;
			// The key comes from GraphicItem.ToString with only the child class and child ids set.
			// Two calls with the same ids therefore share one dictionary entry.
			mapItemImage.Key = gItem.ToString();
			List<MapItem> list;
			// An existing key gets the item appended to its list, and the same list is then put
			// back under the key. A new key starts a one-item list.
			if (m_Decimal.TryGetValue(gItem.ToString(), out list))
			{
				list.Add(mapItemImage);
				m_Decimal.Remove(gItem.ToString());
				m_Decimal.Add(gItem.ToString(), list);
			}
			else
			{
				m_Decimal.Add(gItem.ToString(), new List<MapItem>() { mapItemImage });
			}
			return item;
		}

		/// <summary>
		/// Merges the given items into one new group. Ungrouped items, with GroupIndex -1, are
		/// taken directly. For grouped items, each group index is collected once, and that group's
		/// children replace the item and the old group is dissolved. Example: items with GroupIndex
		/// -1, 5 and 5 give one loose item plus all the children of the group at Children[5].
		/// </summary>
		public bool AddCombination(List<MapItem> mapitems)
		{
			List<MapItem> coMapitem = new List<MapItem>();
			List<int> groupIndex = new List<int>();

			foreach (var item in mapitems)
			{
				if (item.GroupIndex != -1 && !groupIndex.Contains(item.GroupIndex))
				{
					groupIndex.Add(item.GroupIndex);
				}
				else if (item.GroupIndex == -1)
				{
					coMapitem.Add(item);
				}
			}


			// GroupIndex is a position in Children. An index past the end is skipped.
			foreach (var index in groupIndex)
			{
				if (Children.Count > index)
				{
					MapItemGroup group = Children[index] as MapItemGroup;
					coMapitem.AddRange(group.ChildMapItem);
					group.UnCombination();
				}
			}

			// New groups get the placeholder key "-1;-1;-1;-1", the same key drawOver gives
			// freshly drawn items.
			MapItemGroup groupAdd = new MapItemGroup(this);
			groupAdd.Key = "-1;-1;-1;-1";
			Children.Add(groupAdd);
			return groupAdd.Combination(coMapitem);
		}

		/// <summary>
		/// Groups only when there are at least two items. A single item or an empty list returns
		/// false and adds nothing.
		/// </summary>
		public bool Combination(List<MapItem> mapitems)
		{
			if (mapitems.Count > 1)
			{
				MapItemGroup groupAdd = new MapItemGroup(this);
				groupAdd.Key = "-1;-1;-1;-1";
				Children.Add(groupAdd);
				return groupAdd.Combination(mapitems);
			}
			return false;
		}

		/// <summary>
		/// Gate for both Refresh and the heartbeat pass. Both timers keep ticking but do no work
		/// while this is false.
		/// </summary>
		private bool m_IsRunning = false;
		public void StopRunning()
		{
			m_IsRunning = false;
		}
		public void StartRunning()
		{
			m_IsRunning = true;
		}

		/// <summary>
		/// Returns the canvas to its empty state: bounds back to 640x480, drag, area and base-cell
		/// state dropped, the key dictionary emptied and all children removed, the background
		/// included.
		/// </summary>
		public void ClearAllItem()
		{
			m_BackImageBytes = null;
			m_DragItem = null;
			m_DragSz.Width = 0;
			m_DragSz.Height = 0;
			m_BackImage = null;
			this.InvalidateMeasure();
			m_Bounds = new Rect(0, 0, 640, 480);
			m_bIsMove = false;
			m_DrawAreaItem = null;
			m_DragAreaPoint = null;

			m_SelectAreaPoint = null;
			m_BaseCell = null;
			m_Decimal.Clear();
			lock (m_ChildrenLock)
			{
				m_Children.Clear();
			}
		}

		public Rect Bounds
		{
			get
			{
				return m_Bounds;
			}
			set
			{
				m_Bounds = value;
			}
		 }

		public int MinRefreshRate
		{
			get
			{
				return m_iMinRefreshRate;
			}
		 }

		/// <summary>
		/// Throws ArgumentOutOfRangeException for a negative index or one at or past the count. The
		/// lock keeps the bounds check and the read together.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			Visual child = null;
			lock (m_ChildrenLock)
			{
				if ((m_Children == null) || (index < 0) || (index >= m_Children.Count))
				{
					throw new System.ArgumentOutOfRangeException();
				}
				child = m_Children[index];
			}

			return child;
		}

		/// <summary>
		/// Reports 0 when the collection is null.
		/// </summary>
		protected override int VisualChildrenCount
		{
			get
			{
				int count;
				lock (m_ChildrenLock)
				{
					if (m_Children == null)
					{
						count = 0;
					}
					else
					{
						count = m_Children.Count;
					}
				}

				return count;
			}
		}

		/// <summary>
		/// With a background, flash hosts are measured and the desired size is the background's
		/// size, which also becomes the bounds. Without one the canvas asks for 640x480.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			if (m_BackImage != null)
			{
				int c;
				int i;
				if (m_FlashList.Count > 0)
				{

					c = m_FlashList.Count;
					for (i = 0; i < c; i++)
					{
						m_FlashList[i].Measure(availableSize);
					}
				}
				double width = m_BackImage.ActualWidth;
				double h = m_BackImage.ActualHeight;
				m_Bounds = new Rect(0, 0, width, h);
				return new System.Windows.Size(width, h);
			}
			return new Size(640, 480);
		}

		/// <summary>
		/// 设置背景底片的大小
		/// </summary>
		/// <param name="panelSize"></param>
		internal void SetBackSize(Size panelSize)
		{
			m_Bounds = new Rect(0, 0, panelSize.Width, panelSize.Height);
		}

		/// <summary>
		/// Flash hosts are arranged at their Canvas.Left and Canvas.Top with their own Width and
		/// Height. A GetSizeEvent subscriber decides the final size, otherwise base Canvas
		/// arranging does.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			if (m_FlashList.Count > 0)
			{

				var varFlashCount = m_FlashList.Count;
				for (int i = 0; i < varFlashCount; i++)
				{

					var flash = m_FlashList[i];
					flash.Arrange(new Rect(
						Canvas.GetLeft(flash), // x offset
						Canvas.GetTop(flash), // y offset
						flash.Width, // width
						flash.Height // height
					));
				}
			}
			if (GetSizeEvent != null)
			{
				return GetSizeEvent();
			}
			return base.ArrangeOverride(finalSize);
		}

		/// <summary>
		/// Runs on each frame tick but returns at once unless StartRunning has been called. The
		/// work is queued on the dispatcher and passes each MapItem child the refresh step under
		/// the children lock.
		/// </summary>
		protected void Refresh(object sender, EventArgs e)
		{
			if (!m_IsRunning)
			{
				return;
			}
			Dispatcher.BeginInvoke(new System.Action(delegate
			{
				MapItem item;
				lock (m_ChildrenLock)
				{
					int count = m_Children.Count;
					for (int i = 0; i < count; i++)
					{
						item = m_Children[i] as MapItem;
						if (item != null)
						{
							item.Refresh(m_iMinRefreshRate);
						}
					}
				}
			}), null);
		}
		#endregion
		#region 画布的鼠标和键盘交互
		/// <summary>
		/// The canvas's own left-button handling runs first, then the active mouse action.
		/// </summary>
		private void OnCanvas_MouseDown(object sender, MouseButtonEventArgs e)
		{
			OnMouseLeftButtonDown(e);
			if (m_MouseAction != null)
			{
				m_MouseAction.OnMouseDown(sender, e);
			}
		}

		/// <summary>
		/// Every move closes the value popup, hit-tests for the item under the cursor, forwards the
		/// move to the active mouse action, then records the position and restarts the tooltip
		/// delay.
		/// </summary>
		private void OnCanvas_MouseMove(object sender, MouseEventArgs e)
		{
			m_popup.IsOpen = false;
			Point hitPoint = e.GetPosition(this);
			HitResultList.Clear();
			// The filter skips the background and non-MapItem visuals, so only map items are
			// collected. WPF reports hits from the topmost visual down.
			VisualTreeHelper.HitTest(this, new HitTestFilterCallback(HitTestFilterNoAreaItem), new HitTestResultCallback(GetHitTestResultList), new PointHitTestParameters(hitPoint));
			if (HitResultList.Count > 0)
			{
				// The first and topmost hit becomes the hit item and is told where the mouse is.
				// No hit clears it.
				m_HitItem = (MapItem)HitResultList[0];
				HitResultList.Clear();
				m_HitItem.MouseOnItem(e.GetPosition(this));
			}
			else
			{
				m_HitItem = null;
			}

			if (m_MouseAction != null)
			{
				m_MouseAction.OnMouseMove(sender, e);
			}
			m_MouseOnPoint = e.GetPosition(this);
			if (m_ToolTimer != null)
			{
				if (m_ToolTimer.IsEnabled)
				{
					m_ToolTimer.Stop();
				}
				m_ToolTimer.Start();
			}

		}

		private void OnCanvas_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (m_MouseAction != null)
			{
				m_MouseAction.OnMouseUp(sender, e);
			}
			m_MoveItem = null;
		}

		/// <summary>
		/// Leaving the canvas clears the main-select flag on every entry of the area selection and
		/// forgets all hit state.
		/// </summary>
		private void OnCanvas_MouseLeave(object sender, MouseEventArgs e)
		{
			for (int i = 0; i < m_SelectAreaList.Count; i++)
			{
				if (m_SelectAreaList[i] != null)
				{
					m_SelectAreaList[i].IsMainSelect = false;
				}
			}
			m_SelectAreaList.Clear();
			m_HitItem = null;
			m_HitItems = null;
		}

		/// <summary>
		/// Integer division turns the wheel delta into whole steps: one standard notch of 120 adds
		/// 1, -240 subtracts 2, and 60 adds 0. Nothing happens without a polygon selection point.
		/// </summary>
		private void OnCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (m_SelectAreaPoint != null)
			{
				m_SelectAreaPoint.Radian += e.Delta / 120;
			}
		 }

		/// <summary>
		/// Lets hit testing report only MapItem visuals other than the background. Skipped visuals
		/// still have their children tested.
		/// </summary>
		public HitTestFilterBehavior HitTestFilterNoAreaItem(DependencyObject o)
		{
			if (o == BackImage)
			{
				return HitTestFilterBehavior.ContinueSkipSelf;
			}
			if (!(o is MapItem))
			{
				return HitTestFilterBehavior.ContinueSkipSelf;
			}
			else
			{
				return HitTestFilterBehavior.Continue;
			}
		}

		public void SetBackeImage(BitmapImage backImage)
		{

		}

		/// <summary>
		/// Climbs up to four parents, then keeps walking up until some ancestor is a MapCtrlEx.
		/// When one is found, the canvas follows its zoom-pan scale. It also hooks the host
		/// window's KeyDown and Closed.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			FrameworkElement fe = this;
			for (int i = 0; i < 4; i++)
			{
				if(fe != null)
				{
					fe = fe.Parent as FrameworkElement;
				}
			}
			m_MapCtrl = fe as MapCtrlEx;
			for (; m_MapCtrl == null && fe != null; fe = fe.Parent as FrameworkElement)
			{
				m_MapCtrl = fe.Parent as MapCtrlEx;
			}
			if (m_MapCtrl != null)
			{
				// Unsubscribing before subscribing means a repeated Loaded event never attaches
				// the handler twice. The same applies to the window events below.
				m_MapCtrl.mZoomPanControl.ScaleChange -= mZoomPanControl_ScaleChange; ;
				m_MapCtrl.mZoomPanControl.ScaleChange += mZoomPanControl_ScaleChange; ;
			}
			Window win = getWindow();
			if (win != null)
			{
				win.KeyDown -= win_KeyDown;
				win.KeyDown += win_KeyDown;
				win.Closed -= win_Closed;
				win.Closed += win_Closed;
			}
		}

		/// <summary>
		/// Same filter as HitTestFilterNoAreaItem without the background exclusion.
		/// </summary>
		public HitTestFilterBehavior HitTestFilterNoMapItem(DependencyObject o)
		{
			if (!(o is MapItem))
			{
				return HitTestFilterBehavior.ContinueSkipSelf;
			}
			else
			{
				return HitTestFilterBehavior.Continue;
			}
		}

		/// <summary>
		/// Adds each visual once, even if it is reported more than once, and keeps hit testing
		/// going so all hits are collected.
		/// </summary>
		public HitTestResultBehavior GetHitTestResultList(HitTestResult result)
		{
			if (!HitResultList.Contains(result.VisualHit))
			{
				HitResultList.Add(result.VisualHit);
			}
			return HitTestResultBehavior.Continue;
		}
		#region 绘制设置
		/// <summary>
		/// 鼠标响应模式
		/// </summary>
		/// <param name="model"></param>
		public void UseDrawMethods(ShowModel model)
		{
			// Switches the interaction mode. It takes the matching mouse action from the manager
			// and binds it to this canvas, runs the heartbeat only in Operating mode, and restarts
			// the frame timer.
			m_Model = model;

			m_MouseAction = CanvasMapItemManage.GetMouseAction(model);
			if (m_MouseAction != null)
			{
				m_MouseAction.OperatingCanvas(this);
			}
			if (model == ShowModel.Operating)
			{
				startHeartbeat();
			}
			else
			{
				stopHeartbeat();
			}
			StartFrameTimer();
		}

		/// <summary>
		/// Adds a table with the given grid and brushes, then switches to edit mode so the table
		/// can be worked on at once.
		/// </summary>
		public void CreateMapTableItem(int rowCount, int columnCount, int broderthiness, System.Windows.Media.Brush borderbrush, System.Windows.Media.Brush backgroundbrush)
		{
			MapTable table = new MapTable(this);
			table.RowCount = rowCount;
			table.ColumnCount = columnCount;
			table.BorderThickness = broderthiness;
			table.BorderBrush = borderbrush;
			table.BackGroundBrush = backgroundbrush;
			this.Children.Add(table);
			UseDrawMethods(ShowModel.EditItemModel);
		}

		private System.Timers.Timer m_TimeHeartbeat;
		/// <summary>
		/// The heartbeat timer is created once and reused. A running timer is stopped before the
		/// restart, so a call always starts a fresh one-second wait.
		/// </summary>
		private void startHeartbeat()
		{
			if (m_TimeHeartbeat == null)
			{
				m_TimeHeartbeat = new System.Timers.Timer();
				m_TimeHeartbeat.Interval = 1000;
				m_TimeHeartbeat.Elapsed += m_TimeHeartbeat_Elapsed;
			}
			else
			{
				m_TimeHeartbeat.Stop();
			}
			m_TimeHeartbeat.Start();

		}

		/// <summary>
		/// System.Timers raises this off the UI thread, so the pass is queued to the dispatcher.
		/// The timer is stopped for the pass and restarted at its end, so passes never overlap.
		/// After StopRunning the pass returns early and the timer stays stopped.
		/// </summary>
		private void m_TimeHeartbeat_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			m_TimeHeartbeat.Stop();
			Dispatcher.BeginInvoke(new System.Action(delegate
			{
				if (!m_IsRunning)
				{
					return;
				}
				for (int i = 0; i < Children.Count; i++)
				{
					var itemImage = Children[i] as MapItemImage;
					if (itemImage != null && Children[i] != BackImage && !(itemImage is MapCustomizeCell))
					{
						// One random byte per image picks the heartbeat phase. The byte divided by
						// 200 gives 0 for bytes 0 to 199 and 1 for bytes 200 to 255.
						RNGCryptoServiceProvider Gen = new RNGCryptoServiceProvider();
						byte[] bt = new byte[1];
						Gen.GetBytes(bt);
						int index = bt[0] / 200;
						if (itemImage is MapItemImage && (!(itemImage.Parent is MapAutoArrangementItem)))
						{
							// Jumping is applied only in Operating mode with IsJump on, and never
							// to images inside an auto-arrangement item.
							if (Model == ShowModel.Operating && m_IsJump)
							{
								itemImage.SetHartbeat(index);
							}
						}
					}
				}
				if (m_TimeHeartbeat != null)
				{
					m_TimeHeartbeat.Start();
				}
			}), null);
		}

		private void stopHeartbeat()
		{
			if (m_TimeHeartbeat != null)
			{
				m_TimeHeartbeat.Stop();
			}
		}

		/// <summary>
		/// Walks the logical parents until a Window appears. It returns null when the chain ends
		/// without one.
		/// </summary>
		public Window getWindow()
		{
			FrameworkElement fe = this.Parent as FrameworkElement;
			for (; fe != null; fe = fe.Parent as FrameworkElement)
			{
				if (fe is Window)
				{
					return (Window)fe;
				}
			}
			return fe as Window;
		}
		#endregion

		#region 保存数据
		/// <summary>
		/// Serializes every saveable child of the canvas.
		/// </summary>
		public List<byte[]> SaveData()
		{
			return GetSaveData(Children);
		}

		/// <summary>
		/// Emits two arrays per item: a GraphicItem header built from the key with the payload
		/// length, then the payload. The background, items with a null key and auto-placed
		/// customize cells are left out.
		/// </summary>
		private List<byte[]> GetSaveData(IEnumerable saveChild)
		{
			#region 保存数据的初始化

			List<byte[]> listBytes = new List<byte[]>();
			int jj = 0;
			#endregion

			#region 保存数据
			foreach (Visual visual in saveChild)
			{
				#region 保存没有被删除的对象
				if (visual is MapItem && visual != BackImage && ((MapItem)visual).Key != null)
				{
					//如果不是自动拼接控件，则保存
					if (!(visual is MapCustomizeCell) || !((MapCustomizeCell)visual).IsAutoMapItem)
					{
						MemoryStream MS = new MemoryStream();
						//数据命名
						GraphicItem graItem = new GraphicItem();
						string name = ((MapItem)visual).Key;
						((MapItem)visual).SaveData(this, MS);
						// Items whose SaveData writes nothing produce no pair, so the output
						// always has an even count of arrays.
						if (MS.Length != 0)
						{
							//封装GraphicItem
							graItem.DateLength = (int)MS.Length;
							listBytes.Add(graItem.GetStructBytes(name));
							listBytes.Add(MS.ToArray());
							jj++;
						}
					}

				}
				#endregion
			}
			#endregion
			return listBytes;
		}

		/// <summary>
		/// Shows a curve point's value and production time in the popup at the mouse. The next
		/// mouse move closes it.
		/// </summary>
		public void ShowCurveViewValue(CurvePointInfo value)
		{
			m_showtxtblock.Text = "点值:" + value.ProduceValue.ToString();
			m_showTimetxtblock.Text = "产生的时间" + value.ProduceTime.ToString("yyyy-MM-dd HH:mm:ss");
			m_popup.IsOpen = true;
		}
		/// <summary>
		/// Lighter format: each item's key, encoded with the system default encoding, then its
		/// payload. Unlike GetSaveData, a pair is added even when the payload is empty.
		/// </summary>
		public List<byte[]> GetSaveCellDataSimpleness(IEnumerable saveChild)
		{
			#region 保存数据的初始化

			List<byte[]> listBytes = new List<byte[]>();
			int jj = 0;
			#endregion

			#region 保存数据
			foreach (Visual visual in saveChild)
			{
				#region 保存没有被删除的对象
				if (visual is MapItem && visual != BackImage && ((MapItem)visual).Key != null)
				{
					MemoryStream MS = new MemoryStream();
					//数据命名
					string name = ((MapItem)visual).Key;
					byte[] nameBytes = Encoding.Default.GetBytes(name);
					((MapItem)visual).SaveData(this, MS);
					listBytes.Add(nameBytes);
					listBytes.Add(MS.ToArray());
					jj++;

				}
				#endregion
			}
			#endregion
			return listBytes;
		}
		/// <summary>
		/// Saves the selection. Each selected base cell also brings its default cell and every one
		/// of its customize cells that has a key, so the group can be reloaded whole.
		/// </summary>
		public List<byte[]> SaveSelectData()
		{
			List<MapItem> saveItem = new List<MapItem>();
			foreach (MapItem visual in m_SelectMapItems)
			{
				#region 保存没有被删除的对象
				saveItem.Add(visual);
				if (visual is MapCustomizeBaseCell)
				{
					MapCustomizeBaseCell customizeBase = visual as MapCustomizeBaseCell;
					if (customizeBase != null)
					{
						if (customizeBase.DefaultCell != null)
						{
							saveItem.Add(customizeBase.DefaultCell);
						}
						foreach (var cell in (visual as MapCustomizeBaseCell).CustomizeCellList)
						{
							if (cell.Key != null)
							{
								saveItem.Add(cell);
							}
						}
					}
				}
				#endregion
			}

			return GetSaveData(saveItem);
		}

		/// <summary>
		/// Returns null unless the current selection is a group. For each base cell in the group,
		/// the default cell is saved when it exists, otherwise its keyed customize cells are.
		/// </summary>
		public List<byte[]> SaveMapItemGroupData()
		{
			if (!(SelectItem is MapItemGroup))
			{
				return null;
			}
			List<MapItem> saveItem = new List<MapItem>();
			foreach (MapItem child in ((MapItemGroup)SelectItem).ChildMapItem)
			{
				saveItem.Add(child);
				MapCustomizeBaseCell customizeBase = child as MapCustomizeBaseCell;
				if (customizeBase != null)
				{
					if (customizeBase.DefaultCell != null)
					{
						saveItem.Add(customizeBase.DefaultCell);
					}
					else
					{
						foreach (var cell in customizeBase.CustomizeCellList)
						{
							if (cell.Key != null)
							{
								saveItem.Add(cell);
							}
						}
					}
				}
			}

			return GetSaveData(saveItem);
		}

		/// <summary>
		/// Collects only changed items that already have an IndexID other than -1, skipping the
		/// background, groups and standalone customize cells. Each entry is a two-array list: the
		/// index header and the payload. A changed base cell also adds an entry for each of its
		/// cells whose IndexID is not -1.
		/// </summary>
		public List<List<byte[]>> SaveChangeData()
		{
			List<List<byte[]>> listBytes = new List<List<byte[]>>();
			#region 保存数据并发送命令的数据
			foreach (Visual visual in Children)
			{
				#region 保存改变的对象
				MapItem item = visual as MapItem;
				if (item != null && visual != BackImage && !(item is MapItemGroup) && item.Key != null && item.IsChange && !(item is MapCustomizeCell) && item.IndexID != -1)
				{
					MemoryStream MS = new MemoryStream();
					//数据命名
					GraphicItem graItem = new GraphicItem();
					string name = ((MapItem)visual).Key;
					((MapItem)visual).SaveData(this, MS);
					graItem.DateLength = (int)MS.Length;
					graItem.GetStringToStruct(name);
					graItem.IndexID = item.IndexID;

					List<byte[]> listbyte = new List<byte[]>();
					listbyte.Add(graItem.GetIndexBytes(true));
					listbyte.Add(MS.ToArray());
					listBytes.Add(listbyte);

					//如果为关联标图控件
					if (item is MapCustomizeBaseCell)
					{
						List<MapCustomizeCell> cells = ((MapCustomizeBaseCell)item).CustomizeCellList;
						if (cells != null)
						{
							foreach (var itemCell in cells)
							{
								if (itemCell.IndexID != -1)
								{
									MemoryStream MSS = new MemoryStream();
									//数据命名
									GraphicItem mgraItem = new GraphicItem();
									string key = itemCell.Key;
									itemCell.SaveData(this, MSS);
									mgraItem.DateLength = (int)MSS.Length;
									mgraItem.GetStringToStruct(key);
									mgraItem.IndexID = itemCell.IndexID;

									listbyte = new List<byte[]>();
									listbyte.Add(mgraItem.GetIndexBytes(true));
									listbyte.Add(MSS.ToArray());
									listBytes.Add(listbyte);
								}
							}
						}
					}
				}
				#endregion
			}
			#endregion
			return listBytes;
		}

		/// <summary>
		/// Same selection as SaveChangeData, but groups are not excluded and the header is simply
		/// the key parsed as an int.
		/// </summary>
		public List<List<byte[]>> SaveChangeDataToDevicePoint()
		{
			List<List<byte[]>> listBytes = new List<List<byte[]>>();
			#region 保存数据并发送命令的数据
			foreach (Visual visual in Children)
			{
				#region 保存改变的对象
				MapItem item = visual as MapItem;
				if (item != null && visual != BackImage && item.Key != null && item.IsChange && !(item is MapCustomizeCell) && item.IndexID != -1)
				{
					MemoryStream MS = new MemoryStream();
					//数据命名
					int graId = int.Parse(item.Key);
					byte[] graBytes = BitConverter.GetBytes(graId);

					((MapItem)visual).SaveData(this, MS);

					List<byte[]> listbyte = new List<byte[]>();
					listbyte.Add(graBytes);
					listbyte.Add(MS.ToArray());
					listBytes.Add(listbyte);

					//如果为关联标图控件
					if (item is MapCustomizeBaseCell)
					{
						List<MapCustomizeCell> cells = ((MapCustomizeBaseCell)item).CustomizeCellList;
						if (cells != null)
						{
							foreach (var itemCell in cells)
							{
								if (itemCell.IndexID != -1)
								{
									MemoryStream MSS = new MemoryStream();
									itemCell.SaveData(this, MSS);

									int igraId = int.Parse(itemCell.Key);
									listbyte = new List<byte[]>();
									byte[] iGraBytes = BitConverter.GetBytes(igraId);
									listbyte.Add(iGraBytes);

									listbyte.Add(MSS.ToArray());

									listBytes.Add(listbyte);
								}
							}
						}
					}
				}
				#endregion
			}
			#endregion
			return listBytes;
		}
		#endregion

		#region 读取数据
		/// <summary>
		/// 导入非图片数据
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public virtual MapItem LoadData(byte[] keybytes, byte[] bytes)
		{
			// Reads a record: an 8-byte length, skipped, then a 4-byte type whose masked bits give
			// a default flag and a ShowModel. The manager's action for that model becomes the
			// item, and the bytes after the length go to its LoadData. On failure or exception it
			// returns null and drops any pending base cell.
			byte[] graBytes = bytes;
			long index = 0;
			//取出长度
			BitConverter.ToInt64(graBytes, (int)index);
			index += 8;
			//取出保存类型
			int type = BitConverter.ToInt32(graBytes, (int)index);
			//标志位为1代表默认，为0代表自定义
			bool defweizhi = (Convert.ToBoolean(type & 0x8000000));
			//其他为编辑标记类型
			ShowModel imagemodel = (ShowModel)(type & 0x7ffffff);

			GraphicItem graItem = new GraphicItem();

			// The item is whatever GetMouseAction returns for the model, cast to MapItem, so every
			// model reached here must map to a MapItem.
			MapItem item = (MapItem)CanvasMapItemManage.GetMouseAction(imagemodel);



			// The copy starts right after the length field, so the item's own LoadData also
			// receives the type field.
			byte[] wantBytes = new byte[graBytes.Length - index];
			Array.Copy(graBytes, index, wantBytes, 0, wantBytes.Length);

			#region 读出数据
			try
			{
				//如果读取数据失败，则返回背景图。
				if (!item.LoadData(wantBytes, defweizhi))
				{
					if (imagemodel == ShowModel.MapCustomizeBaseCell)
					{
						m_BaseCell = null;
						return null;
					}
					return null;
				}

				// A base cell becomes the parent that later cell records attach to. Cell and
				// interval records keep the current parent, and any other record clears it.
				if (imagemodel == ShowModel.MapCustomizeBaseCell)
				{
					m_BaseCell = item as MapCustomizeBaseCell;
				}
				else
				{
					switch (imagemodel)
					{
						//for custom
						case ShowModel.MapCustomizeCell:
						case ShowModel.MapInterval:
							{
								break;
							}
						default:
							{
								m_BaseCell = null;
								break;
							}
					}
				}
			}

			#endregion

			#region 将数据相关的控件添加进入
			catch (Exception e)
			{
				if (imagemodel == ShowModel.MapCustomizeBaseCell)
				{
					m_BaseCell = null;
				}
				return null;
			}
			// While a base cell is pending, only the base cell itself and cells of a non-digital
			// base cell are added. A digital base cell clears the parent as soon as it is added.
			// Any other item clears the parent and is discarded with a null result.
			if (m_BaseCell != null)
			{
				if ((m_BaseCell.IsDigitalType == false && item is MapCustomizeCell) || item is MapCustomizeBaseCell)
				{
					Children.Add(item);

					if (m_BaseCell.IsDigitalType == true)
					{
						m_BaseCell = null;
					}
				}
				else
				{
					m_BaseCell = null;
					return null;
				}
			}
			else
			{
				// With no pending base cell, a customize cell cannot stand alone and is discarded.
				if (item != null && !(item is MapCustomizeCell))
				{
					Children.Add(item);
				}
				else
				{
					return null;
				}
			}
			#endregion

			if (keybytes != null)
			{
				string name = graItem.GetKey(keybytes);

				// Registration in the key dictionary happens for a non-default key, for text
				// items, and for images even under a default key.
				if (!graItem.IsDefault() || (item is MapCustomizeText) || (graItem.IsDefault() && item is MapItemImage))
				{
					#region 右侧属性列表赋值
					item.Key = name;

					// Each item kind is added to the key's list, creating the list if needed.
					// Digital base cells register their default cell rather than themselves. Curve
					// views also raise LoadMapCurveViewEvent and are hooked so their history
					// requests reach ReLoadDevicePointEvent.
					if (CanvasMapItemManage.GetMouseAction(imagemodel) is MapCustomizeCell)
					{
						if (m_Decimal.ContainsKey(item.Key))
						{
							m_Decimal[item.Key].Add((MapCustomizeCell)item);
						}
						else
						{
							m_Decimal.Add(item.Key, new List<MapItem>() { (MapCustomizeCell)item });
						}
					}
					else if (CanvasMapItemManage.GetMouseAction(imagemodel) is MapCustomizeBaseCell && ((MapCustomizeBaseCell)item).IsDigitalType == true || CanvasMapItemManage.GetMouseAction(imagemodel) is MapCurveView)
					{
						if (m_Decimal.ContainsKey(item.Key))
						{
							if (item is MapCurveView)
							{
								m_Decimal[item.Key].Add(item);
								if (LoadMapCurveViewEvent != null)
								{
									LoadMapCurveViewEvent(item as MapCurveView, graItem);
								}
								(item as MapCurveView).EventLoadHistoryPointValue += MapCanvas_EventLoadHistoryPointValue;
							}
							else if (item is MapCustomizeBaseCell)
							{
								m_Decimal[item.Key].Add(((MapCustomizeBaseCell)item).DefaultCell);
							}
							else
							{
								m_Decimal[item.Key].Add((MapCustomizeCell)item);
							}
						}
						else
						{
							if (item is MapCurveView)
							{
								m_Decimal.Add(item.Key, new List<MapItem>() { item });
								if (LoadMapCurveViewEvent != null)
								{
									LoadMapCurveViewEvent(item as MapCurveView, graItem);
								}
								(item as MapCurveView).EventLoadHistoryPointValue += MapCanvas_EventLoadHistoryPointValue;
							}
							else if (item is MapCustomizeBaseCell && !(item is MapCurveView))
							{
								m_Decimal.Add(item.Key, new List<MapItem>() { ((MapCustomizeBaseCell)item).DefaultCell });
							}
							else
							{
								m_Decimal.Add(item.Key, new List<MapItem>() { item });
							}
						}
					}
					else if (CanvasMapItemManage.GetMouseAction(imagemodel) is MapAutoArrangementItem)
					{
						if (m_Decimal.ContainsKey(item.Key))
						{
							m_Decimal[item.Key].Add((MapAutoArrangementItem)item);
						}
						else
						{
							m_Decimal.Add(item.Key, new List<MapItem>() { (MapAutoArrangementItem)item });
						}
					}
					else if (CanvasMapItemManage.GetMouseAction(imagemodel) is MapMainPersonArea && item.Key != "-1;-1;-1;-1")
					{
						if (m_Decimal.ContainsKey(item.Key))
						{
							m_Decimal[item.Key].Add((MapMainPersonArea)item);
						}
						else
						{
							m_Decimal.Add(item.Key, new List<MapItem>() { (MapMainPersonArea)item });
						}
					}
					#endregion
				}
			}

			#region for custom
			// A cell or interval is attached to the pending base cell. If its key differs, it
			// moves from its own key's list to the base cell's key. It then joins the base cell's
			// list and the parent is cleared, so one base cell record followed by its cell records
			// rebuilds the set.
			if (imagemodel == ShowModel.MapCustomizeCell || imagemodel == ShowModel.MapInterval)
			{
				((MapCustomizeCell)item).Parent = m_BaseCell;
				if (item.Key != m_BaseCell.Key)
				{
					if (m_Decimal.ContainsKey(item.Key))
					{
						m_Decimal[item.Key].Remove(item);
					}
					item.Key = m_BaseCell.Key;
					if (m_Decimal.ContainsKey(item.Key))
					{
						m_Decimal[item.Key].Add(item);
					}
					else
					{
						m_Decimal.Add(item.Key, new List<MapItem>() { item });
					}
				}
				m_BaseCell.CustomizeCellList.Add((MapCustomizeCell)item);

				m_BaseCell = null;
				return item;
			}
				#endregion
			else if (imagemodel == ShowModel.MapItemPie)
			{
				// Pies take their binding from the record key while keeping the property name they
				// already carry.
				MapItemPie pie = item as MapItemPie;
				if (pie != null)
				{
					pie.SetPropertyName(graItem.GetKey(keybytes), pie.BindingPropertyName);
				}
			}

			return item;
		}

		/// <summary>
		/// Relays a curve view's history request to ReLoadDevicePointEvent subscribers.
		/// </summary>
		void MapCanvas_EventLoadHistoryPointValue(MapCurveView obj)
		{
			if (ReLoadDevicePointEvent != null)
			{
				ReLoadDevicePointEvent(obj);
			}
		}

		/// <summary>
		/// 导入图片数据
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public virtual MapItemImage LoadData(byte[] keybytes, MapItemImage itemImage, byte[] bytes)
		{
			#region 读取数据和取得类型来分配功能
			// Records not in EditItemModel, and items of a subclass of MapItemImage, go to the
			// other LoadData overload, which receives the new item's IndexID. In those cases the
			// itemImage passed in is returned, not the loaded item.
			byte[] graBytes = bytes;
			long index = 0;
			//取出长度
			BitConverter.ToInt64(graBytes, (int)index);
			index += 8;
			//取出保存类型
			int type = BitConverter.ToInt32(bytes, (int)index);
			//标志位为1代表默认，为0代表自定义
			bool defweizhi = (Convert.ToBoolean(type & 0x8000000));
			//其他为编辑标记类型
			ShowModel imagemodel = (ShowModel)(type & 0x7ffffff);

			GraphicItem graItem = new GraphicItem();

			MapItem item = null;
			#endregion

			#region 处理数据

			if (imagemodel != ShowModel.EditItemModel)
			{
				item = LoadData(keybytes, bytes);
				if (item != null)
				{
					item.IndexID = itemImage.IndexID;
				}
				return itemImage;
			}

			if (itemImage.GetType() != typeof(MapItemImage))
			{
				item = LoadData(keybytes, bytes);
				if (item != null)
				{
					item.IndexID = itemImage.IndexID;
				}
				return itemImage;

			}

			// For a plain image, the bytes after the length field become the image data.
			byte[] imageBytes = new byte[bytes.Length - index];
			Array.Copy(bytes, index, imageBytes, 0, imageBytes.Length);

			// With key bytes, the image takes the key and ids, and joins that key's list.
			if (keybytes != null)
			{
				string name = graItem.GetKey(keybytes);
				itemImage.Key = name;
				itemImage.ObjectID = graItem.ChildID;
				itemImage.ClassID = graItem.ChildClassID;
				if (!DicUiClassMapItem.ContainsKey(itemImage.Key))
				{
					DicUiClassMapItem.Add(itemImage.Key, new List<MapItem>() { itemImage });
				}
				else
				{
					DicUiClassMapItem[itemImage.Key].Add(itemImage);
				}
			}


			// Marked as a tree icon, which is what lets ChangeKeysItem(string, ...) swap its
			// picture by state later.
			itemImage.LoadData(imageBytes, defweizhi);
			itemImage.IsTreeIcon = true;

			// Longer payloads carry extra image data. For a 100-byte record, 54 bytes from offset
			// 21 are passed on. ChangeKeysItem may swap in a rebuilt item, and that replacement is
			// returned.
			if (bytes.Length > 73)
			{
				imageBytes = new byte[bytes.Length - 46];
				Array.Copy(bytes, 0x15, imageBytes, 0, imageBytes.Length);
				MapItem imageToImage = itemImage;
				// When ChangeKeysItem reports no swap, the item is self-drawn and, if its key is
				// registered, added to the canvas and to that key's list.
				if (ChangeKeysItem(ref imageToImage, imageBytes, false) == false)
				{
					itemImage.IsSelfDraw = true;
					if (DicUiClassMapItem.ContainsKey(itemImage.Key))
					{
						Children.Add(imageToImage);
						DicUiClassMapItem[itemImage.Key].Add(imageToImage);
					}
				}

				return (MapItemImage)imageToImage;
			}
			else
			{
				// Short payloads are added as they are and drawn by the item itself.
				itemImage.IsSelfDraw = true;
				this.Children.Add(itemImage);
				return itemImage;
			}
			#endregion
		}
		#endregion

		#region 外部相应方法
		/// <summary>
		/// 绘制完成信号
		/// </summary>
		/// <param name="mouseAction"></param>
		internal void drawOver(IMouseAction mouseAction)
		{
			// Only when someone listens: a freshly drawn item gets the placeholder key
			// "-1;-1;-1;-1", is redrawn, and is handed to DrawOver.
			if (DrawOver != null)
			{
				MapItem item = mouseAction as MapItem;
				if (item != null)
				{
					item.Key = "-1;-1;-1;-1";
					item.ReDraw();
				}
				DrawOver(mouseAction);
			}
		}
		/// <summary>
		/// 删除这个child
		/// </summary>
		/// <param name="child"></param>
		public void RemoveItem(Visual child)
		{
			// Removes the visual, unregisters it and raises DeleteingItem with a GraphicItem
			// rebuilt from the key and IndexID. Related visuals are then handled by type, partly
			// by calling this method again. Items with IndexID -1 raise no event in the key
			// branches.
			Children.Remove(child);
			MapItem item = (MapItem)child;
			// An empty list is dropped from the dictionary, so IsMapItemKey is false once the last
			// bound item goes.
			if (item.Key != null && DicUiClassMapItem.ContainsKey(item.Key))
			{
				List<MapItem> itemlist = DicUiClassMapItem[item.Key];
				itemlist.Remove(item);
				if (item.IndexID != -1 && DeleteingItem != null)
				{
					GraphicItem graphicItem;
					graphicItem = new GraphicItem();
					graphicItem.GetStringToStruct(item.Key);
					graphicItem.IndexID = item.IndexID;
					DeleteingItem(graphicItem);

				}
				if (itemlist.Count == 0)
				{
					DicUiClassMapItem.Remove(item.Key);
				}
			}
			else if (item.Key != null)
			{
				// Unregistered text, image and table items still report their deletion when they
				// carry a key and an IndexID.
				if (item is MapCustomizeText || item is MapItemImage || item is MapTable)
				{
					if (item.IndexID != -1 && DeleteingItem != null)
					{
						GraphicItem graphicItem;
						graphicItem = new GraphicItem();
						graphicItem.GetStringToStruct(item.Key);
						graphicItem.IndexID = item.IndexID;
						DeleteingItem(graphicItem);
					}
				}
			}
			// RemoveThis returns the records of the base cell's children, and each is reported. An
			// empty list reports the base cell itself instead.
			if (item is MapCustomizeBaseCell)
			{
				List<GraphicItem> graphics = ((MapCustomizeBaseCell)item).RemoveThis();
				if (graphics != null && DeleteingItem != null)
				{
					foreach (var graphic in graphics)
					{
						DeleteingItem(graphic);
					}

					if (graphics.Count == 0)
					{
						string key = item.Key;
						GraphicItem grap = new GraphicItem();
						grap.IndexID = item.IndexID;
						grap.GetStringToStruct(key);
						DeleteingItem(grap);
					}
				}
			}
			// An image with a parent removes the parent too, through the same method.
			// Auto-arrangement items drop their children, and pies remove their content item.
			if (item is MapItemImage && ((MapItemImage)item).Parent != null)
			{
				this.RemoveItem(((MapItemImage)item).Parent);
			}
			else if (item is MapAutoArrangementItem)
			{
				((MapAutoArrangementItem)item).RemoveAllChild();
			}
			else if (item is MapItemPie)
			{
				if (((MapItemPie)item).ContentItem != null)
				{
					this.RemoveItem(((MapItemPie)item).ContentItem);
				}
			}
			else if (item is MapItemArea)
			{
				Children.Remove(item);
				AddDeleteItem(item);
				if (item.Key != null && DeleteingItem != null)
				{
					GraphicItem graphicItem;
					graphicItem = new GraphicItem();
					graphicItem.GetStringToStruct(item.Key);
					graphicItem.IndexID = item.IndexID;
					DeleteingItem(graphicItem);
				}

			}
			// Clears any pending deletion target once removal is done.
			DeleItem = null;
		}
		/// <summary>
		/// 改变下面绑定key的控件可绑定的
		/// </summary>
		/// <param name="key"></param>
		/// <param name="imageSourse"></param>
		public bool ChangeKeysItem(string key, ImageSource imageSourse, int states = -1)
		{

			// For every tree-icon image bound to the key, uses the given source when the image has
			// no value-image table, otherwise the image bytes stored for the state. The method
			// returns false even when images change, and stops early when a state has no bytes.
			if ((DicUiClassMapItem != null) && DicUiClassMapItem.ContainsKey(key))
			{
				#region 改变状态
				foreach (var item in DicUiClassMapItem[key])
				{
					MapItemImage itemImage = item as MapItemImage;
					if (itemImage != null && itemImage.IsTreeIcon)
					{
						if(itemImage.GetValueAndImage().Count == 0)
						{
							itemImage.SetImageSourse(imageSourse);
							itemImage.IsChange = true;
							continue;
						}
						byte[] bytes = itemImage.GetValueBytes(states);
						if (bytes == null)
						{
							return false;
						}
						BitmapImage image = new BitmapImage();
						image.BeginInit();
						// The picture is decoded from the state's bytes in memory.
						image.StreamSource = new MemoryStream(bytes);
						image.EndInit();
						itemImage.SetImageSourse(image);
					}
				}
				#endregion
			}

			return false;
		}

		public bool ChangeKeysItem(ref MapItem mapItem, byte[] imageSourse, bool isChange = false)
		{
			List<MapItem> itemList;
			// A null item or null bytes is a no-op that returns false.
			if (mapItem == null || imageSourse == null)
			{
				return false;
			}
			if ((DicUiClassMapItem != null) && DicUiClassMapItem.TryGetValue(mapItem.Key, out itemList))
			{
				#region 改变状态
				for (int i = 0; i < itemList.Count; i++)
				{
					MapItemImage itemImage = itemList[i] as MapItemImage;

					// The matching image is replaced by a new instance, not edited in place.
					// Position, size, angle, label, extra data, group and IndexID are copied over,
					// and the list slot and the ref argument are pointed at the new item.
					if (itemImage == mapItem && itemImage != null)
					{
						string label = itemImage.Label;
						long index = itemImage.IndexID;
						Children.Remove(itemImage);
						// Position and size come from the current GIF frame and the image's
						// largest frame size.
						double top = itemImage.m_CurrentParseGifFrame.m_dShowTop;
						double left = itemImage.m_CurrentParseGifFrame.m_dShowLeft;
						double width = itemImage.m_dMaxGifWidth;
						double height = itemImage.m_dMaxGifHeight;
						double ange = itemImage.Angle;
						Point angePoint = itemImage.AnglePoint;
						byte[] bytes = itemImage.ExtData;
						itemImage = new MapItemImage(this);
						itemImage.ExtData = bytes;
						itemImage.Key = mapItem.Key;
						itemImage.GroupIndex = mapItem.GroupIndex;
						itemImage.IsDefaultImage = false;
						itemImage.IndexID = index;
						Children.Add(itemImage);
						itemImage.SetPoint(new Point(left, top), false);
						itemList[i] = itemImage;
						itemImage.Label = label;
						itemImage.IsChange = isChange;
						itemImage.Angle = ange;
						itemImage.AnglePoint = angePoint;
						try
						{
							// Bytes that aren't a known image type undo the replacement: the new
							// item is removed from the canvas and the list, and false is returned.
							// Any exception while resetting also returns false.
							if (MapImageHelper.CheckImageType(imageSourse) != MapImageType.None)
							{
								itemImage.ResetMapImageItem(imageSourse);
							}
							else
							{
								Children.Remove(itemImage);
								itemList.Remove(itemImage);
								return false;
							}
						}
						catch
						{
							return false;
						}
						// SetSize gets the difference between the old size and the new image's
						// size, which restores the old footprint. For example, 100 old minus 80
						// new grows the width by 20.
						itemImage.SetSize(width - itemImage.ActualWidth, height - itemImage.ActualHeight, true, false);
						itemImage.ReDraw();
						mapItem = itemImage;
					}
				}
				#endregion
				// True whenever the key is registered, even if no list entry was the given item.
				return true;
			}
			else
			{
				// An unregistered image is reset in place with the new bytes, and the method
				// returns false.
				if (mapItem is MapItemImage)
				{
					((MapItemImage)mapItem).ResetMapImageItem(imageSourse);
				}
			}
			return false;
		}
		/// <summary>
		/// True when at least one item is registered under the key.
		/// </summary>
		public bool IsMapItemKey(string key)
		{
			return ((DicUiClassMapItem != null) && DicUiClassMapItem.ContainsKey(key));
		}
		/// <summary>
		/// 改变mapItem的绑定
		/// </summary>
		/// <param name="mapItem"></param>
		/// <param name="key"></param>
		/// <param name="bindingProName">改变自由刻度的属性</param>
		public void ChanageMapItemKey(MapItem mapItem, string key, string bindingProName = null)
		{
			

			// Rebinds by type. Base cells and curve views take the key directly. A customize cell
			// changes only when it has a parent, and the property name goes to that parent. A pie
			// changes only with a parent. Other item types are left unchanged.
			if (mapItem is MapCustomizeBaseCell)
			{
				MapCustomizeBaseCell customBase = mapItem as MapCustomizeBaseCell;
				customBase.Key = key;
				customBase.SetBingdingProName(bindingProName);
				customBase.ReDraw();
			}
			else if (mapItem is MapCurveView)
			{
				MapCurveView curveView = mapItem as MapCurveView;
				if (curveView != null)
				{
					curveView.Key = key;
					curveView.SetBingding(key, bindingProName);
					curveView.ReDraw();
				}
			}
			else if (mapItem is MapCustomizeCell)
			{
				MapCustomizeCell customizeCell = mapItem as MapCustomizeCell;

				if (customizeCell.Parent != null)
				{
					customizeCell.Key = key;
					customizeCell.Parent.SetBingdingProName(bindingProName);
					customizeCell.ReDraw();
				}
			}
			else if (mapItem is MapItemPie)
			{
				MapItemPie pie = mapItem as MapItemPie;
				if (pie.Parent != null)
				{
					pie.SetPropertyName(key, bindingProName);
					pie.ReDraw();
				}
			}
		}

		public void ChanageBindingLink(string oldKey, string newkey, MapItem changeItem)
		{
			// Moves an item from the old key's list to the new key's list. It reports the old
			// record as deleted, marks the item changed with IndexID 0 so it is saved again, and
			// drops the old key when its list ends up empty. Equal keys return at once.
			if (oldKey == newkey)
			{
				return;
			}
			List<MapItem> itemlist = null;
			if (oldKey != null)
			{
				DicUiClassMapItem.TryGetValue(oldKey, out itemlist);
			}
			if (itemlist != null)
			{
				itemlist.Remove(changeItem);

			}

			GraphicItem graphic;
			graphic = new GraphicItem();
			graphic.GetStringToStruct(oldKey);
			graphic.IndexID = changeItem.IndexID;
			if (DeleteingItem != null)
			{
				DeleteingItem(graphic);
			}
			changeItem.IsChange = true;
			changeItem.IndexID = 0;
			if (oldKey != null && (itemlist == null || itemlist.Count == 0))
			{
				DicUiClassMapItem.Remove(oldKey);
			}
			if (DicUiClassMapItem.ContainsKey(newkey))
			{
				DicUiClassMapItem[newkey].Add(changeItem);
			}
			else
			{
				DicUiClassMapItem.Add(newkey, new List<MapItem>() { changeItem });
			}
		}

		/// <summary>
		/// Reports a deletion for an item's key and IndexID. A null item or no listener does
		/// nothing.
		/// </summary>
		public void AddDeleteItem(MapItem mapItem)
		{
			if (mapItem == null)
			{
				return;
			}

			if (DeleteingItem != null)
			{
				GraphicItem graphicItem;
				graphicItem = new GraphicItem();
				graphicItem.GetStringToStruct(mapItem.Key);
				graphicItem.IndexID = mapItem.IndexID;
				DeleteingItem(graphicItem);
			}
		}
		/// <summary>
		/// Passes an already built record to DeleteingItem listeners.
		/// </summary>
		internal void AddDeleteItem(GraphicItem gapItem)
		{
			if (DeleteingItem != null)
			{
				DeleteingItem(gapItem);
			}
		}
		#endregion

		/// <summary>
		/// Makes a 5x5 transparent PNG and decodes it into a BitmapImage. The memory stream is left
		/// open because the BitmapImage was created from it.
		/// </summary>
		public static System.Windows.Media.Imaging.BitmapImage GetTransparentCanvas()
		{
			MemoryStream mis = new MemoryStream();
			System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(5, 5);

			System.Drawing.Graphics gs = System.Drawing.Graphics.FromImage(bmp);
			gs.Save();
			gs.Dispose();
			bmp.MakeTransparent(System.Drawing.Color.Transparent);

			bmp.Save(mis, ImageFormat.Png);

			BitmapImage backimg = new BitmapImage();
			backimg.BeginInit();
			backimg.StreamSource = mis;
			backimg.EndInit();
			return backimg;
		}

		#endregion
	}
}
