/*
 * A base drawing visual for everything placed on a MapCanvas. It holds an item's position, size,
 * angle, selection and edit flags, label text, business identifiers and attached data. Derived
 * items fill in virtual hooks such as ReDraw, SaveData, LoadData, SetObject, SetShowValue and
 * Refresh. The setters for IsDelete, IsMainSelect and a non-null Label call ReDraw, while SetPoint
 * and SetSize redraw only when the caller passes true. The owning canvas supplies the label font
 * colour, the size reference for FormatScalePoint and the child list searched by HasItem.
 * Description, ExtData and a changed GroupIndex mark the item as modified through IsChange.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// Every item is tied to a canvas: the constructor refuses null, and Label, HasItem and
    /// FormatScalePoint read the canvas without a null check of their own.
    /// </summary>
    public class MapItem : System.Windows.Media.DrawingVisual
    {
        public const uint ISVERSION = 0x7ffffff;
        public const uint CONTAINVERSION = 0x8000000;
        public const VersionType VersionNO = VersionType.Version12;
        protected MapCanvas m_Canvas;                       // 父窗体
        protected double m_MapItemAngle = 0.0;              // 视图的角度	
        protected System.Windows.Point m_Pt = new System.Windows.Point(0.0, 0.0);// 位置
        protected System.Windows.Size m_Size = new System.Windows.Size(0.0, 0.0);  // 大小 
        protected bool m_IsDefaultImage = true;
        protected bool m_bmainSelect = false;	               // 是否为选中状态  
        protected bool m_bchildSelect = false;	               // 是否为选中子控件状态
        protected bool isCanEdit = false; 
        protected System.Windows.Size m_InitialSize = System.Windows.Size.Empty;     // 初始大小

        /// <summary>
        /// 视图的背景颜色
        /// </summary>
        protected System.Windows.Media.Color m_BackGround = System.Windows.Media.Colors.Transparent;
        protected int classID;
        protected int objectID;
        protected string label;		                           // 标签
        protected object m_dataContent;	                       // 存放自定义数据内容
        protected string m_Key;	                       // 该类唯一标识

        /// <summary>
        /// Cached label text, rebuilt only when Label is set to a non-null value. It is internal,
        /// so any code in this assembly can read it.
        /// </summary>
        internal System.Windows.Media.FormattedText formattentext;
        
        protected bool m_IsDelete = false;              //是否已经删除
        /// <summary>
        /// Starts as NaN, which compares unequal to every number including itself, so a first
        /// equality check against a real scale never matches.
        /// </summary>
        protected double oldZoomModulus = double.NaN;         //上次缩放的比例
        protected int m_OffsetYPoint;           //Y偏移坐标点
        protected bool m_IsAutoMapItem = false; //是否是自动加载的视图
        protected bool m_IsChange =false;      //是否修改过

        /// <summary>
        /// 事件出发调用数据值发生改变
        /// </summary>
        public virtual event System.Action<MapItem> EventMapItemSizeChanage;

        /// <summary>
        /// 默认显示的图片
        /// </summary>
        public bool IsIcons { get { return m_IsIcon; }set { m_IsIcon = value; } }
        protected bool m_IsIcon = false;

        /// <summary>
        /// 是否修改过
        /// </summary>
        public bool IsChange { get { return m_IsChange; } set { m_IsChange = value; } }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { 
            get { return m_Description; } 
            set 
            {
                // Every assignment marks the item modified, even when the value is unchanged.
                // GroupIndex, by contrast, flags only a real change.
                m_IsChange = true; 
                m_Description = value; 
            }
        }
         protected string m_Description = "";

        public virtual int OffsetYPoint { get { return m_OffsetYPoint; } set { m_OffsetYPoint = value; } }
        
        /// <summary>
        /// 自动视图
        /// </summary>
        public bool IsAutoMapItem { get { return m_IsAutoMapItem; } set { m_IsAutoMapItem = value; } }

        /// <summary>
        /// 保存附加数据的地方
        /// </summary>
        public Object MarkData { get { return m_MarkData; } set { m_MarkData = value; } }
        Object m_MarkData;

        /// <summary>
        /// 自定义扩展数据
        /// </summary>
        public byte[] ExtData { get {return m_extData; } set { IsChange = true; m_extData = value; } }
        protected byte[] m_extData;

        /// <summary>
        /// 标识在Canvancs中的位置
        /// </summary>
        public long IndexID { get { return m_IndexID; } set { m_IndexID = value; } }
        /// <summary>
        /// Holds -1 until a caller assigns a position.
        /// </summary>
        long m_IndexID = -1;
        public bool IsDelete
        {
            get { return m_IsDelete; }
            set 
            {
                // The base ReDraw is empty, so the visible update happens only in a derived item's
                // override.
                m_IsDelete = value;
               ReDraw();
            }
        }

        /// <summary>
        /// 分组标识
        /// </summary>
        public int GroupIndex { get { return m_GroupIndex; } set { if (m_GroupIndex != value) { m_GroupIndex = value; m_IsChange = true; } } }
        protected int m_GroupIndex = -1;

        /// <summary>
        /// 分钟开始的初始标识
        /// </summary>
        protected System.Nullable<Point> InitialPoint = null;//初始坐标位置值
        /// <summary>
        /// The exception aborts construction, so every constructed item starts with a non-null
        /// canvas.
        /// </summary>
        public MapItem(MapCanvas canvas)
		{
            m_Canvas = canvas;
            if (canvas == null)
                throw new Exception("父类为空");
		}

        public virtual void MouseOnItem(Point point)
        {

        }

        public virtual string Key { get { return m_Key; } set { m_Key = value; } }

       /// <summary>
        /// 父窗体
		/// </summary>
        public MapCanvas ParentCanvas { get { return m_Canvas; } set { m_Canvas = value; } }

        /// <summary>
        /// 是否是默认显示图片
        /// </summary>
        public bool IsDefaultImage { get { return m_IsDefaultImage; } set { m_IsDefaultImage = value; } }

		/// <summary>
        /// 标签
        /// </summary>
        public string Label
        {
            get { return label; }
            set 
            { 
                label = value;
                // A null label only clears the stored string: the previously formatted text stays
                // cached and no redraw happens.
                if (label != null)
                {
                        // The font colour is read from the canvas at the moment the label is set,
                        // so a later FontColor change shows only after Label is assigned again.
                        // The text is Verdana at size 18.
                        this.formattentext = new FormattedText(
                            this.label,
                            CultureInfo.GetCultureInfo("zh-Hans"),
                            System.Windows.FlowDirection.LeftToRight,
                            new System.Windows.Media.Typeface("Verdana"),
                            18,
                            new SolidColorBrush(m_Canvas.FontColor));
                        ReDraw();
                }
            }
        }

        /// <summary>
		/// 视图的角度
        /// </summary>
        public virtual double Angle { get { return m_MapItemAngle; } set { m_MapItemAngle = value; } }
	   
        /// <summary>
        /// 自定义数据内容
        /// </summary>
        public virtual object DataContent
        {
            get { return m_dataContent; }
            set { m_dataContent = value; }
		}

		/// <summary>
        /// 业务类型ID
		/// </summary>
        public int ClassID { get { return objectID; } set { objectID = value; } }
		
		/// <summary>
        /// 业务对象ID
        /// </summary> 
        public int ObjectID{ get { return classID; } set { classID = value; } }
		
		/// <summary>
        /// 是否为选种状态
		/// </summary>
        public virtual bool IsMainSelect{ get { return m_bmainSelect; }
            set 
            { 
                m_bmainSelect = value;
                ReDraw();
            }
        }

        /// <summary>
        /// 宽度
        /// </summary>
        public virtual double Width { get { return m_Size.Width; } set { } }

        /// <summary>
        /// 是否可以编辑
        /// </summary>
        public virtual bool IsCanEdit { get { return isCanEdit; } set { isCanEdit = value; } }

        /// <summary>
        /// 高度
        /// </summary>
        public virtual double Height { get { return m_Size.Height; } set { } }

        /// <summary>
        /// 真实宽度 - 与 Width 相同，只是另一个接口名称，保证与设计时函数不重合
        /// </summary>
        public virtual double ActualWidth { get { return m_Size.Width; } }

        /// <summary>
        /// 真实高度 - 与 Height 相同，只是另一个接口名称，保证与设计时函数不重合
        /// </summary>
        public virtual double ActualHeight { get { return m_Size.Height; } }

        /// <summary>
		/// 设置是否可以更改
		/// </summary>
		public virtual void CanDraw(bool isCanDraw)
        {

		}

        /// <summary>
		/// 更新数据
        /// </summary>
        /// <param name="iRate"></param>
		public virtual void Refresh(int iRate)
        {

		}

        /// <summary>
        /// 获得当前位置
        /// </summary>
		public virtual System.Windows.Point GetPoint()
        {
            return m_Pt;

		}
        /// <summary>
        /// 设置当前的跳动数量
        /// </summary>
        public virtual void SetHartbeat(int value)
        {
            // The first call only records the current position as a baseline and does not move the
            // item. Later calls place the item at the baseline Y plus value, so values are
            // absolute offsets, not increments. For example, with baseline (5,100), value 3 gives
            // (5,103), and a following value of -2 gives (5,98).
            if (!InitialPoint.HasValue)
            { 
                InitialPoint= GetPoint();
                return;
            }
            Point p=InitialPoint.Value;
            p.Y+=value;
            SetPoint(p,true);
        }
        /// <summary>
        /// 设置图标设置位置
        /// </summary>
        /// <param name="pt"></param>
		public virtual void SetPoint(System.Windows.Point pt, bool bReDraw = false)
        {
            m_Pt = pt;
            if (bReDraw)
                ReDraw();
		}

        /// <summary>
        /// 设置大小
        /// </summary>
        /// <param name="size"></param>
        public virtual void SetSize(Size size, bool bReDraw = false)
        {
            m_Size = size;
            if (bReDraw)
                ReDraw();
        }
		/// <summary>
        /// 刷新
		/// </summary>
        public virtual void ReDraw()
        {
        }

        /// <summary>
        /// 获得当前显示的对象
        /// </summary>
        /// <returns></returns>
        public virtual  System.Windows.Media.Visual GetShowObject()
        {
            return null;
        }
        
        /// <summary>
        /// 是否有该对象
        /// </summary>
        /// <param name="classID"></param>
        /// <param name="objectID"></param>
        /// <returns></returns>
        public bool HasItem(int classID, int objectID)
        {
            // Scans every canvas child, including this item if it is on the canvas, and returns
            // true at the first MapItem whose ClassID and ObjectID both match. Children that are
            // not MapItems are skipped.
            foreach (Visual visual in m_Canvas.Children)
            {
                MapItem item = visual as MapItem;
                if (item != null && item.ClassID == classID && item.ObjectID == objectID)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        public virtual void SaveData(object sender,MemoryStream stream)
		{

		}
        /// <summary>
        /// 读取数据
        /// </summary>
        public virtual bool LoadData(byte[] bytes,bool isVersion = false)
		{
            // Reads only the first byte as the default-image flag, where any nonzero byte is true,
            // and ignores isVersion. An empty array makes BitConverter throw.
            this.m_IsDefaultImage = BitConverter.ToBoolean(bytes, 0);
			return true;
		}

        /// <summary>
        /// 格式化为真实的坐标
        /// </summary>
        /// <param name="oldPoint"></param>
        /// <returns></returns>
        public virtual Point FormatScalePoint(Point oldPoint)
        {
            // Converts canvas units to fractions of the canvas size: on an 800 by 600 canvas,
            // (200,300) becomes (0.25,0.5). A zero width or height gives infinity or NaN through
            // floating-point division.
            double x = oldPoint.X / m_Canvas.Width;
            double y = oldPoint.Y / m_Canvas.Height;
            return new Point(x,y);
        }
        /// <summary>
        /// 根据宽和高设置缩放的坐标点
        /// </summary>
        public virtual void SetScalePoint(Point oldPoint)
        { }

        /// <summary>
        /// 绘制未知图标
        /// </summary>
        /// <param name="drawingContext"></param>
        public virtual void DrawUnboundItem(System.Windows.Media.DrawingContext drawingContext)
        {
            // Only an item whose key is exactly this string gets the red question-mark marker; any
            // other key draws nothing here.
            if (this.Key == "-1;-1;-1;-1")
            {
                FormattedText formattentext = new FormattedText(
                    "?",
                    CultureInfo.GetCultureInfo("en-us"),
  System.Windows.FlowDirection.LeftToRight,
                    new System.Windows.Media.Typeface("Verdana"), 36,
                    System.Windows.Media.Brushes.Red);
                // The text's top-left corner is placed at the item's centre: an item at (10,20)
                // sized 40 by 30 draws the question mark starting at (30,35).
                double lenghtX = this.Width / 2;
                double lenghtY = this.Height / 2;
                System.Windows.Point pos = this.GetPoint();
                pos.X += lenghtX;
                pos.Y += lenghtY;
                drawingContext.DrawText(formattentext, pos);
            }            
        }

        /// <summary>
        /// 设置对象状态
        /// </summary>
        /// <param name="data"></param>
        public virtual void SetObject(string data)
        {
        }

        /// <summary>
        /// 设置显示点
        /// </summary>
        /// <param name="key">哪个键的信息</param>
        /// <param name="data">信息值</param>
        public virtual void SetShowValue(string key, object data)
        {
        }

    }
}
