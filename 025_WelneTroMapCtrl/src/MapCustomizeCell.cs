/*
 * Places a data-driven image cell on the map canvas and saves or loads it as a binary record.
 * AddBindingData registers ReflexObject bindings and files the cell under its binding key in the
 * canvas. It reads Parent without a null check, so Parent must be assigned first. SetObject takes
 * an incoming string and does one of three things: swaps in a keyed animation image, spells a
 * number out as digit images or text on a digital parent, or parses a number and sets Width,
 * Height, Angle or Transparency by reflection. Those setters pass the value through
 * PlanningProportion, which maps it between limit ranges and scales it to the parent's size.
 * SaveData writes a length-prefixed record that LoadData reads back in the same order. The parent
 * offsets that LoadData reads are applied later by the Parent setter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 自定义单元格
    /// </summary>
    public class MapCustomizeCell : MapItemImage, IMouseAction
    {
        /// <summary>
        /// Only exposed through Distance; nothing else in this class reads or writes it.
        /// </summary>
        private Point m_Distance;
        /// <summary>
        /// Suffix that SetObject appends after a numeric value on a digital parent. SaveData stores
        /// it as a length-prefixed byte string.
        /// </summary>
        private string m_ValueUnit = "";
        /// <summary>
        /// Number of decimals used when SetObject formats a numeric value; -1 means the parsed text
        /// is used unformatted.
        /// </summary>
        private int m_ValueAccuracy = -1;
        /// <summary>
        /// Width binding. When it is null the Width getter falls back to the current frame's shown
        /// width. SaveData writes its Min/Max pair, or -1/-1 when it is null, and LoadData
        /// recreates it only when neither stored value is -1.
        /// </summary>
        private ReflexObject m_Width;
        /// <summary>
        /// Height binding, handled the same way as the width binding in the getter, SaveData and
        /// LoadData.
        /// </summary>
        private ReflexObject m_Height;
        /// <summary>
        /// Angle binding. The Angle getter returns its Value when it is set, otherwise the current
        /// frame's angle.
        /// </summary>
        private ReflexObject m_Angle;
        /// <summary>
        /// Transparency binding. LoadData and SaveData store no limit pair for it.
        /// </summary>
        private ReflexObject m_Transparency;
        private Point m_CenterPoint;
        private MapItemImage m_MapItemImage;
        /// <summary>
        /// Keyed images for the animation binding. SetObject looks up the whole incoming value as a
        /// key, or each character separately when the parent is digital. GetData and SaveData
        /// export the raw bytes of these images.
        /// </summary>
        private Dictionary<string, MapItemImage> m_CustomizeAnimationMotoionData;
        /// <summary>
        /// Set only in the Parent setter, as the cell's offset from the parent divided by the
        /// parent's shown size.
        /// </summary>
        private Vector m_ParentRatio;
        private MapCustomizeBaseCell m_Parent;
        /// <summary>
        /// When true, the Height setter moves the top edge up by the amount the height grew.
        /// AddBindingData turns it on for every cell that is not a digital parent's default cell.
        /// </summary>
        private bool m_IsTopOrButtom;
        private Dictionary<string, double> m_ProperValueRestriction;
        /// <summary>
        /// 获取上下限字典
        /// </summary>
        public Dictionary<BindingPropertyEnum, KeyValuePair<StintProperty, StintProperty>> DicStintProdp
        {
            // Each entry is keyed by property. Its Key holds the source (data) limits and its
            // Value holds the target (display) limits that PlanningProportion maps between.
            get { return m_DicStintProdp; }
        }
        /// <summary>
        /// SetLimits replaces entries one by one. LoadData replaces the whole dictionary with the
        /// limits it reads.
        /// </summary>
        private Dictionary<BindingPropertyEnum, KeyValuePair<StintProperty, StintProperty>> m_DicStintProdp;
        /// <summary>
        /// Created on first use by AddBinding and may stay null. SaveData writes a zero count in
        /// that case.
        /// </summary>
        private List<BindingPropertyEnum> m_BindingPropertys;
        private MapFontStyle m_FontStyle;
        private bool m_IsLeftOrRight;
        /// <summary>
        /// When this is non-null, the DataContent setter reads a public property of this name from
        /// each new value.
        /// </summary>
        private string m_BindingPropertyName;
        /// <summary>
        /// Bindings added by AddBindingData or LoadData. SetObject walks them in order, and
        /// SaveData writes each one with a length prefix.
        /// </summary>
        protected List<ReflexObject> m_CustomizeMotoionData;
        /// <summary>
        /// 文本字体样式
        /// </summary>
        public MapFontStyle FontStyle
        {
            // DrawText takes its font from the parent's default cell, not from this field.
            // SaveData and LoadData carry it as a length-prefixed blob.
            get { return m_FontStyle; }
            set { m_FontStyle = value; }
        }
        /// <summary>
        /// 单位
        /// </summary>
        public string ValueUnit
        {
            get { return m_ValueUnit; }
            set { m_ValueUnit = value; }
        }
        /// <summary>
        ///精度
        /// </summary>
        public int ValueAccuracy
        {
            get { return m_ValueAccuracy; }
            set { m_ValueAccuracy = value; }
        }

        /// <summary>
        /// 获取或设置点顶部,还是底部
        /// </summary>
        public bool IsTopOrButtom
        {
            get { return m_IsTopOrButtom; }
            set { m_IsTopOrButtom = value; }
        }
        /// <summary>
        /// 获取或设置点在左边还是右面
        /// </summary>
        public bool IsLeftOrRight
        {
            get { return m_IsLeftOrRight; }
            set { m_IsLeftOrRight = value; }
        }
        /// <summary>
        /// 获取与父节点的比率
        /// </summary>
        public Vector ParentRatio
        {
            // Derived value only; see the Parent setter for how it is computed.
            get { return m_ParentRatio; }
        }
        /// <summary>
        /// 获取绑定更新属性列表
        /// </summary>
        public List<BindingPropertyEnum> BindingPropertys
        {
            get { return m_BindingPropertys; }
        }
        /// <summary>
        /// 获取或设置父节点百分比的坐标
        /// </summary>
        public Point ParentPointScale { get; set; }

        /// <summary>
        /// 父节点
        /// </summary>
        public MapCustomizeBaseCell Parent
        {
            get { return m_Parent; }
            set
            {
                m_Parent = value;
                // Reads the cell's own position before any of the repositioning below can change
                // it.
                Point ptCell = GetPoint();
                if( value.m_CurrentParseGifFrame != null )
                {
                    // Example: cell at (150,80), parent at (100,60) and parent shown 200x40 give a
                    // ratio of (0.25, 0.5).
                    double moveX = ptCell.X - value.GetPoint().X;
                    double moveY = ptCell.Y - value.GetPoint().Y;
                    m_ParentRatio = new Vector( moveX / value.m_CurrentParseGifFrame.m_dShowWidth,
                        moveY / value.m_CurrentParseGifFrame.m_dShowHeight );
                }
                if( !value.IsDigitalType )
                {
                    // m_onParentPoitn is set only by LoadData on versioned data. It holds parent
                    // point minus cell point, so it is negated here to get the cell's offset from
                    // the parent.
                    if( m_onParentPoitn != null)
                    {
                        //计算百分比位置
                        var onParentPoitn = this.m_onParentPoitn.Value;
                        // Example: stored offset (-50,-20) with a parent maximum size of 200x100
                        // gives a scale of (0.25, 0.2).
                        var left = onParentPoitn.X * -1 / value.m_dMaxGifWidth;
                        var top = this.m_onParentPoitn.Value.Y * -1 / value.m_dMaxGifHeight;
                        this.ParentPointScale = new Point(left, top);
                    }
                    else
                    {
                        // Without a stored offset, the fractions come from the difference between
                        // the two current frames' shown left/top positions.
                        double left = ( m_CurrentParseGifFrame.m_dShowLeft - value.m_CurrentParseGifFrame.m_dShowLeft ) / value.m_dMaxGifWidth;
                        double top = ( m_CurrentParseGifFrame.m_dShowTop - value.m_CurrentParseGifFrame.m_dShowTop ) / value.m_dMaxGifHeight;
                        this.ParentPointScale = new Point( left, top );
                    }
                }
                // Puts the cell back at the same position relative to the parent that SaveData
                // recorded. Example: parent at (100,60) with stored offset (-50,-20) places the
                // cell at (150,80).
                if( this.m_onParentPoitn != null)
                {
                    var pt = ( value.GetPoint() - this.m_onParentPoitn.Value );
                    SetPoint( new Point( pt.X, pt.Y ), false );
                }
                // Restores the rotation centre the same way, using the separately stored
                // angle-point offset.
                if( this.m_onParentAnglePoint != null)
                {
                    var pt = ( value.GetPoint() - this.m_onParentAnglePoint.Value );
                    this.AnglePoint = new Point( pt.X, pt.Y );
                }
                this.ReDraw();
            }
        }
        /// <summary>
        /// 获取或设置距离父节点的距离
        /// </summary>
        public Point Distance
        {
            get { return m_Distance; }
            set { m_Distance = value; }
        }

        /// <summary>
        /// 获取或设置动画图片
        /// </summary>
        public Dictionary<string, MapItemImage> CustomizeAnimationMotoionData
        {
            get { return m_CustomizeAnimationMotoionData; }
            set { m_CustomizeAnimationMotoionData = value; }
        }

        /// <summary>
        /// Parses a whole saved canvas blob in a throwaway MapCanvas and returns the animation
        /// image bytes of the customize base cell found in it. If there are several base cells, the
        /// last one wins. If there are none, an empty dictionary is returned.
        /// </summary>
        public static Dictionary<string, byte[]> GetData( byte[] bytes )
        {
            MapCanvas canvas = new MapCanvas();
            // 自定义图元对象
            MapCustomizeBaseCell customizeBaseCell = null;
            var index = 0;
            
            // 是否显示在集合
            var isShowOnSum = BitConverter.ToInt64( bytes, index );
            index += 8;

            // 图元总个数
            int itemSum = BitConverter.ToInt32( bytes, index );
            index += 4;

            //需要偏移的数值
            int dataLength = 0;

            // 跳过附加数据
            int extraLength = (int)BitConverter.ToInt64( bytes, index );
            index += 8;
            index += extraLength;

            // 图形存储
            for( int i = 0; i < itemSum / 2; i++ )
            {
                var graphicItemSize = System.Runtime.InteropServices.Marshal.SizeOf( typeof( GraphicItem ) );
                byte[] graphicItemByte = new byte[graphicItemSize];
                Array.Copy( bytes, index + i * 20 + dataLength, graphicItemByte, 0, graphicItemSize );
                GraphicItem graphicItem = new GraphicItem( graphicItemByte );

                // Checks the payload bounds before copying, so a length that is too large raises
                // InvalidDataException instead of an array copy error.
                if( !IsRangeInside( bytes, (long)index + ( i + 1 ) * 20 + dataLength, graphicItem.DateLength ) )
                    throw new InvalidDataException( "Graphic item data length is out of range." );

                byte[] date = new byte[graphicItem.DateLength];
                Array.Copy( bytes, index + ( i + 1 ) * 20 + dataLength, date, 0, graphicItem.DateLength );

                var item = canvas.LoadData( graphicItemByte, date );
                item.IndexID = 0;
                item.IsChange = true;
                if( item is MapCustomizeBaseCell )
                {
                    customizeBaseCell = (MapCustomizeBaseCell)item;
                }

                // Accumulates payload sizes so that later headers and payloads shift past all
                // earlier payloads.
                dataLength += graphicItem.DateLength;
            }

            Dictionary<string, byte[]> customirzation = new Dictionary<string, byte[]>();

            if( customizeBaseCell != null)
            {
                // The default cell's images take priority; otherwise the first cell in
                // CustomizeCellList supplies them.
                if( customizeBaseCell.DefaultCell != null)
                {
                    foreach( var item in customizeBaseCell.DefaultCell.m_CustomizeAnimationMotoionData)
                    {
                        // GIF entries keep their original bytes. Bitmap entries are exported only
                        // when they were decoded from a MemoryStream; any other entry is left out
                        // of the result.
                        if( item.Value.m_GifSourse != null)
                        {
                            customirzation.Add( item.Key, item.Value.m_GifSourse );
                        }
                        else
                        {
                            var bitmap = item.Value.m_CurrentParseGifFrame.m_Source as BitmapImage;
                            if( bitmap != null)
                            {
                                var memoryStream = bitmap.StreamSource as MemoryStream;
                                if( memoryStream != null)
                                {
                                    customirzation.Add( item.Key, memoryStream.ToArray() );
                                }
                            }
                        }
                    }
                }
                else if( customizeBaseCell.CustomizeCellList.Count > 0)
                {
                    // 取第一个自定义对象的动画图片数据
                    var cell = customizeBaseCell.CustomizeCellList[0];
                    foreach( var item in cell.m_CustomizeAnimationMotoionData)
                    {
                        if( item.Value.m_GifSourse != null)
                        {
                            customirzation.Add( item.Key, item.Value.m_GifSourse );
                        }
                        else
                        {
                            var bitmap = item.Value.m_CurrentParseGifFrame.m_Source as BitmapImage;
                            if( bitmap != null)
                            {
                                var memoryStream = bitmap.StreamSource as MemoryStream;
                                if( memoryStream != null)
                                {
                                    customirzation.Add( item.Key, memoryStream.ToArray() );
                                }
                            }
                        }
                    }
                }
            }

            return customirzation;
        }
        /// <summary>
        /// 获取宽作
        /// </summary>
        [DisplayName( "宽度" )]
        [Browsable( true )]
        public double Width
        {
            get
            {
                // Unbound cells report their shown width. Bound cells report the last raw data
                // value written to the binding, not the pixel size.
                if( m_Width == null)
                    return m_CurrentParseGifFrame.m_dShowWidth;
                else
                    return (double)m_Width.Value;
            }
            set
            {
                // The unmapped value is recorded first, so the getter returns the data value while
                // the drawing uses the mapped one.
                if( m_Width != null )
                    m_Width.Value = value;

                var tempValue = value;
                tempValue = PlanningProportion( BindingPropertyEnum.Width, value, tempValue );

                // SetSize receives a change in size, not an absolute size. Example: a mapped width
                // of 120 with a current maximum width of 100 grows the cell by 20.
                var cellWidth = tempValue - m_dMaxGifWidth;
                base.SetSize( cellWidth, 0, false, false );

                //点在左或右根据宽度变化的修改
                if( m_IsLeftOrRight )
                {
                    var showLeft = m_CurrentParseGifFrame.m_dShowLeft - cellWidth;
                    SetPoint( new Point( showLeft, m_CurrentParseGifFrame.m_dShowTop ), false );
                }
                base.ReDraw();
            }
        }
        /// <summary>
        /// 根据限制的最大值.最小值规划成按比例缩放
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="tempValue"></param>
        private double PlanningProportion( BindingPropertyEnum key, double value, double tempValue )
        {
            if( m_DicStintProdp.ContainsKey( key ) )
            {
                var proper = m_DicStintProdp[key];
                var sourseStintProperty = proper.Key;
                var target = m_DicStintProdp[key].Value;

                double targetWidthSpace = target.MaxValue - target.MinValue;
                double sourseWidthSpace = sourseStintProperty.MaxValue - sourseStintProperty.MinValue;
                if(value > sourseStintProperty.MaxValue || value == sourseStintProperty.MaxValue)
                {
                    tempValue = target.MaxValue;
                }
                else if( value < sourseStintProperty.MinValue || value == sourseStintProperty.MinValue)
                {
                    tempValue = target.MinValue;
                }
                else if( value != double.NaN)
                {
                    var scale = targetWidthSpace / sourseWidthSpace;
                    tempValue = target.MinValue + scale * ( value - sourseStintProperty.MinValue );
                }
            }

            // Example: the parent is now 300 high but was 200, so a height of 60 becomes 90. Angle
            // and Transparency are never scaled this way.
            if( key == BindingPropertyEnum.Height)
            {
                if( Parent != null && this.Parent.CellFormerSize != Size.Empty)
                {
                    var parentScale = this.Parent.ActualHeight / this.Parent.CellFormerSize.Height;
                    tempValue = tempValue * parentScale;
                }
            }
            else if( key == BindingPropertyEnum.Width )
            {
                if( Parent != null && this.Parent.CellFormerSize != Size.Empty )
                {
                    var parentScale = this.Parent.ActualWidth / this.Parent.CellFormerSize.Width;
                    tempValue = tempValue * parentScale;
                }
            }
            
            return tempValue;
        }
        /// <summary>
        /// 获取高作
        /// </summary>
        [Browsable( true )]
        [DisplayName( "高度" )]
        public double Height
        {
            get 
            {
                // Same fallback rule as the Width getter, using the shown height.
                if( m_Height == null )
                    return m_CurrentParseGifFrame.m_dShowHeight;
                else
                    return (double)m_Height.Value;
            }
            set
            {
                // Stores the raw value before mapping, as in the Width setter.
                if( m_Height != null )
                    m_Height.Value = value;

                var tempValue = value;
                tempValue = PlanningProportion( BindingPropertyEnum.Height, value, tempValue );

                // Delta sizing: a mapped height of 50 with a current maximum of 40 grows the cell
                // by 10.
                var cellHeight = tempValue - m_dMaxGifHeight;
                base.SetSize( 0, cellHeight, false, false );

                if( IsTopOrButtom )
                {
                    var showTop = m_CurrentParseGifFrame.m_dShowTop - cellHeight;
                    SetPoint( new Point( m_CurrentParseGifFrame.m_dShowLeft, showTop ), false );
                }
                base.ReDraw();
            }
        }
        /// <summary>
        /// 获取角度
        /// </summary>
        [Browsable( true )]
        [DisplayName( "角度" )]
        public double Angle
        {
            get 
            {
                if( m_Angle == null )
                    return m_CurrentParseGifFrame.m_Angle;
                else
                    return (double)m_Angle.Value;
            }
            set
            {
                var tempValue = value;
                // The value is mapped through the limits but not written to m_Angle, so a bound
                // getter keeps returning the binding's stored value.
                tempValue = PlanningProportion( BindingPropertyEnum.Angle, value, tempValue );
                SetAngle( tempValue );
            }
        }
        /// <summary>
        /// 获取透明度
        /// </summary>
        public double Transparency
        {
            get 
            {
                if(m_Transparency == null)
                    return m_CurrentParseGifFrame.m_Transparency;
                else
                    return (double)m_Transparency.Value;
            }
            set
            {
                var tempValue = value;
                // Mapped through any Transparency limits before being applied.
                tempValue = PlanningProportion( BindingPropertyEnum.Transparency, value, tempValue );
                SetTransparency( tempValue );
            }
        }
        /// <summary>
        /// 部件坐标点
        /// </summary>
        [Browsable( true )]
        [DisplayName( "中心点坐标" )]
        public Point CenterPoint
        {
            get { return m_CenterPoint; }
            set { m_CenterPoint = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="canvas"></param>
        public MapCustomizeCell( MapCanvas canvas )
            : base( canvas )
        {
            // Starts with no limits, bindings or animation images. LoadData or the binding methods
            // fill these in afterwards.
            m_Canvas = canvas;
            m_CustomizeMotoionData = new List<ReflexObject>();
            m_CustomizeAnimationMotoionData = new Dictionary<string, MapItemImage>();
            m_DicStintProdp = new Dictionary<BindingPropertyEnum, KeyValuePair<StintProperty, StintProperty>>();
            m_FontStyle = new MapFontStyle();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="itemImage"></param>
        /// <param name="startLeft"></param>
        /// <param name="top"></param>
        public MapCustomizeCell( MapCanvas canvas, MapItemImage itemImage, double startLeft, double top )
            : this( canvas )
        {
            // Copies every template frame into a new FrameInfo so this cell can be placed at
            // (startLeft, top) without moving the template. The image sources are the same
            // references.
            List<MapItemImage.FrameInfo> frameinfolist = new List<MapItemImage.FrameInfo>();
            foreach( MapItemImage.FrameInfo item in itemImage.m_FrameList )
            {
                MapItemImage.FrameInfo info = new MapItemImage.FrameInfo();
                info.m_Angle = item.m_Angle;
                info.m_dOriginalHeight = item.m_dOriginalHeight;
                info.m_dOriginalLeft = item.m_dOriginalLeft;
                info.m_dOriginalWidth = item.m_dOriginalWidth;
                info.m_dShowHeight = item.m_dShowHeight;
                info.m_dShowLeft = startLeft;
                info.m_dShowTop = top;
                info.m_dShowWidth = item.m_dShowWidth;
                info.m_iDelayTime = item.m_iDelayTime;
                info.m_iDisposalMethod = item.m_iDisposalMethod;
                info.m_iIndex = item.m_iIndex;
                info.m_Source = item.m_Source;
                info.ragle = item.ragle;
                frameinfolist.Add( info );
            }
            this.m_FrameList = frameinfolist;
            this.m_GifSourse = itemImage.m_GifSourse;
            {
                MapItemImage.FrameInfo info = new MapItemImage.FrameInfo();
                info.m_Angle = itemImage.m_CurrentParseGifFrame.m_Angle;
                info.m_dOriginalHeight = itemImage.m_CurrentParseGifFrame.m_dOriginalHeight;
                info.m_dOriginalLeft = itemImage.m_CurrentParseGifFrame.m_dOriginalLeft;
                info.m_dOriginalTop = itemImage.m_CurrentParseGifFrame.m_dOriginalTop;
                info.m_dOriginalWidth = itemImage.m_CurrentParseGifFrame.m_dOriginalWidth;
                info.m_iDelayTime = itemImage.m_CurrentParseGifFrame.m_iDelayTime;
                info.m_iDisposalMethod = itemImage.m_CurrentParseGifFrame.m_iDisposalMethod;
                info.m_iIndex = itemImage.m_CurrentParseGifFrame.m_iIndex;
                info.m_Source = itemImage.m_CurrentParseGifFrame.m_Source;
                info.m_Transparency = itemImage.m_CurrentParseGifFrame.m_Transparency;
                info.ragle = itemImage.m_CurrentParseGifFrame.ragle;

                m_CurrentParseGifFrame = info;
                m_CurrentParseGifFrame.m_dShowLeft = startLeft;
                m_CurrentParseGifFrame.m_dShowTop = top;

                // No limits or parent exist yet in a new cell, so these setters apply the template
                // size unchanged. The template's maximum sizes are copied after them.
                this.Width = itemImage.Width;
                this.Height = itemImage.Height;

                this.m_dMaxGifHeight = itemImage.m_dMaxGifHeight;
                this.m_dMaxGifWidth = itemImage.m_dMaxGifWidth;
                
                // The loop count is set to the template's frame count.
                this.m_iNumberOfLoops = itemImage.m_FrameList.Count;
                this.ReDraw();
            }
        }

        /// <summary>
        /// 设置自定义图片的属性,如宽
        /// </summary>
        /// <param name="proName"></param>
        public void SetBingdingPropertyName( string proName )
        {
           // Every registered binding gets the same name, whatever property it drives.
           foreach( ReflexObject reflexObj in m_CustomizeMotoionData )
            {
                reflexObj.BindingPropertyName = proName + "\0";
            }
        }
        /// <summary>
        /// 添加更新属性
        /// </summary>
        /// <param name="propertyName"></param>
        public void AddBinding( BindingPropertyEnum propertyName )
        {
            // The list is created on demand, and a property is added at most once.
            if( m_BindingPropertys == null )
            {
                m_BindingPropertys = new List<BindingPropertyEnum>();
            }
            if( !m_BindingPropertys.Contains( propertyName ) )
            {
                m_BindingPropertys.Add( propertyName );
            }
        }
        /// <summary>
        /// 移除更新属性
        /// </summary>
        /// <param name="propertyName"></param>
        public void RemovePropertyBinding( BindingPropertyEnum propertyName )
        {
            // Does nothing when no binding list exists yet.
            if( m_BindingPropertys != null )
                m_BindingPropertys.Remove( propertyName );
        }

        private object m_PropertyValue;
        /// <summary>
        /// 数据属性改变
        /// </summary>
        public override object DataContent
        {
            get
            {
                return base.DataContent;
            }
            set
            {
                base.DataContent = value;
                // The bound member is read by reflection using `m_BindingPropertyName` when a
                // name is set. The value's type must have a public property with that name.
                if( m_BindingPropertyName != null )
                    m_PropertyValue = value.GetType().GetProperty( m_BindingPropertyName ).GetValue( value, null );
                // Redraws on every new data content, including when no property name is set.
                ReDraw();
            }
        }
        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        public event MouseButtonEventHandler OnMouseButtonDown;
        /// <summary>
        /// 鼠标弹起事件
        /// </summary>
        public event MouseButtonEventHandler OnMouseButtonUp;
        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        public event MouseEventHandler OnMouseButtonMove;

        /// <summary>
        /// 设置上下限
        /// </summary>
        /// <param name="properName"></param>
        /// <param name="maxValue"></param>
        /// <param name="minValue"></param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        public void SetLimits( BindingPropertyEnum properName, double maxValue, double minValue, double max, double min )
        {
            // A second call for the same property replaces the earlier limits. The first pair
            // (maxValue, minValue) becomes the source range and the second pair (max, min) becomes
            // the target range.
            if( m_DicStintProdp.ContainsKey( properName ) )
            {
                m_DicStintProdp.Remove( properName );
            }
            m_DicStintProdp.Add( properName, new KeyValuePair<StintProperty, StintProperty>( new StintProperty( maxValue, minValue ), new StintProperty( max, min ) ) );
        }
        /// <summary>
        /// 添加绑定
        /// </summary>
        /// <param name="binding"></param>
        /// <param name="bindingPropertyName"></param>
        /// <param name="propertyName"></param>
        internal void AddBindingData( string binding, string bindingPropertyName, BindingPropertyEnum propertyName )
        {
            // Each call appends a new binding, even for a property that is already bound. The
            // matching field then points at the newest one.
            ReflexObject reflexObject = new ReflexObject();
            reflexObject.BindingPropertyName = bindingPropertyName;
            reflexObject.PropertyName = propertyName;
            m_CustomizeMotoionData.Add( reflexObject );

            switch( propertyName )
            {
                case BindingPropertyEnum.Width:
                    this.m_Width = reflexObject;
                    break;
                case BindingPropertyEnum.Height:
                    this.m_Height = reflexObject;
                    break;
                case BindingPropertyEnum.Angle:
                    this.m_Angle = reflexObject;
                    break;
                case BindingPropertyEnum.Transparency:
                    this.m_Transparency = reflexObject;
                    break;
                default:
                    break;
            }

            // The default cell of a digital parent only passes its key up to the parent. Every
            // other cell gets listed in the canvas map for that key.
            if( Parent.IsDigitalType && ( this.Parent.DefaultCell == this ) )
            {
                Parent.Key = binding;
            }
            else
            {
                m_IsTopOrButtom = true;
                // The cell is removed and then re-added, so it appears once, at the end of the
                // key's list.
                if( m_Canvas.DicUiClassMapItem.ContainsKey( binding ) )
                {
                    if( m_Canvas.DicUiClassMapItem[binding].Contains( this ) )
                        m_Canvas.DicUiClassMapItem[binding].Remove( this );

                    m_Canvas.DicUiClassMapItem[binding].Add( this );
                }
                else
                {
                    m_Canvas.DicUiClassMapItem.Add( binding, new List<MapItem>() { this } );
                }
            }

            m_Key = binding;
        }
        public object ValueData
        {
            get { return m_ValueData; }
            set { m_ValueData = value; }
        }
        private object m_ValueData;
        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="data">范围约束值</param>
        public override void SetObject( string data )
        {
            if( data == null)
                return;
            
            // 属性数据
            m_ValueData = data;

            var reflexs = this.m_CustomizeMotoionData;
            foreach( var item in reflexs )
            {
                var markObject = item.MarkObject;
                var datas = data;
                
                MapItemImage mapItemImage = null;

                // 动画
                if( item.PropertyName == BindingPropertyEnum.CustomizeAnimationMotoionData)
                {
                    var frames = new List<MapItemImage.FrameInfo>();

                    // The image is resized by the size difference so it fills this cell. Example:
                    // a cell 100 high and an image 80 high grow the image by 20.
                    if( m_CustomizeAnimationMotoionData.ContainsKey( datas ) )
                    {
                        mapItemImage = m_CustomizeAnimationMotoionData[datas];

                        //获取大小
                        var heightSub = m_dMaxGifHeight - mapItemImage.m_dMaxGifHeight;
                        var WidthSub = m_dMaxGifWidth - mapItemImage.m_dMaxGifWidth;

                        //缩放大小
                        mapItemImage.SetSize( WidthSub, heightSub, false, false );
                        frames = mapItemImage.m_FrameList;
                    }
                    else
                    {
                        // An unknown key falls back to the frames captured by LoadImage or
                        // LoadData.
                        frames = m_InitialFrameInfoList;
                    }

                    //开始赋值内部参数
                    if( m_Parent == null )
                        return;

                    // 值得类型是数值类型
                    if( m_Parent.IsDigitalType)
                    {
                        // The parent's cells are cleared before the value is spelled out again.
                        m_Parent.ClearMapCustomizeCell();
                        bool isWhole = false;
                        double fraction;
                        if( double.TryParse( datas.ToString(), out fraction ) ) // 值为数值
                        {
                            // Example: an accuracy of 2 builds the format "0.00", so 3.14159
                            // becomes "3.14".
                            if( m_ValueAccuracy != -1) // 精度存在
                            {
                                var extendedMumber = "0.";
                                for( int j = 0; j < m_ValueAccuracy; j++ )
                                {
                                    extendedMumber += "0";
                                }
                                datas = fraction.ToString( extendedMumber );
                            }
                            isWhole = true;
                        }

                        // Each character with a matching image key is drawn as that image; every
                        // other character is added as text.
                        foreach (char c in datas.ToString().ToCharArray())
                        {
                            if( m_CustomizeAnimationMotoionData.ContainsKey(c.ToString()))
                            {
                                m_Parent.AddDynamicMapImage(m_CustomizeAnimationMotoionData[c.ToString()]);
                            }
                            else
                            {
                                m_Parent.AddTextMap(c.ToString());
                            }
                        }

                        // Non-numeric values get no unit and move on to the next binding.
                        if( !isWhole )
                        {
                            continue;
                        }

                        m_Parent.AddTextMap(m_ValueUnit);
                    }
                    else
                    {
                        if( frames == null )
                        {
                            continue;
                        }

                        //修正起始位置
                        frames.ForEach( frame => 
                            {
                                 frame.m_dShowLeft = m_CurrentParseGifFrame.m_dShowLeft;
                                 frame.m_dShowTop = m_CurrentParseGifFrame.m_dShowTop;
                            } );

                        // 清空原有帧数据
                        this.m_FrameList = frames;

                        // 下面需要根据新的m_FrameList的内容
                        // 来重新设置当前的帧信息、播放时间、循环次数
                        // 否则会绘制出不用的图片、显示不正确
                        this.m_CurrentParseGifFrame = null;
                        this.m_iRateTotal = 0;
                        this.m_iNumberOfLoops = -1;

                        if(frames.Count != 0)
                        {
                            // 当前帧设置为第一帧
                            this.m_CurrentParseGifFrame = frames[0];
                        }
                        else
                        {
                            // An empty frame list still leaves a non-null current frame for the
                            // drawing code.
                            this.m_CurrentParseGifFrame = new FrameInfo();
                        }

                        //设置循环次数
                        if( frames != null)
                        {
                            this.m_iNumberOfLoops = frames.Count;
                        }
                        this.ReDraw();
                        // A non-digital animation binding ends processing, so bindings after it
                        // are not applied.
                        return;
                    }
                }
                else
                {
                    double temp;
                    // Non-numeric input is ignored. The enum member's name must match a public
                    // property, for example Width, so the value passes through that setter and its
                    // limits.
                    if( double.TryParse( datas, out temp ) )
                    {
                        // 属性赋值
                        this.GetType().GetProperty( Enum.GetName( typeof( BindingPropertyEnum ), item.PropertyName ) ).SetValue( this, temp, null );
                    }
                }
            }
        }
        /// <summary>
        /// 设置默认单元格的起始点
        /// </summary>
        /// <param name="startPoint"></param>
        public void SetDefaultCellStartPoint( Point startPoint )
        {
            // Only auto map items react. The parent's start position moves by the same delta:
            // going from (10,10) to (15,12) adds 5 to StartLeft and 2 to StartTop.
            if( IsAutoMapItem )
            {
                var change = startPoint - m_Pt;
                m_Pt = startPoint;
                this.Parent.StartLeft += change.X;
                this.Parent.StartTop += change.Y;
                Parent.ReDraw();
                Parent.IsChange = true;
            }
        }

        /// <summary>
        /// 绘制文字
        /// </summary>
        /// <param name="text"></param>
        /// <param name="startLeft"></param>
        /// <param name="startTop"></param>
        public void DrawText( string text, double startLeft, double startTop )
        {
            // Needs a parent with a default cell, because the font comes from that default cell's
            // style.
            if( Parent == null ||  this.Parent.DefaultCell == null )
                return;

            var dc = RenderOpen();
            formattentext = new FormattedText( text, new CultureInfo( "zh-cn" ), FlowDirection.LeftToRight, new Typeface( Parent.DefaultCell.FontStyle.Fontfamily ), Parent.DefaultCell.FontStyle.FontSize, Parent.DefaultCell.FontStyle.FontColor );

            // The text position is taken relative to the parent's current shown top-left corner.
            this.m_Pt = new Point( startLeft + Parent.m_CurrentParseGifFrame.m_dShowLeft, Parent.m_CurrentParseGifFrame.m_dShowTop + startTop );
            dc.DrawText( formattentext, this.m_Pt );
            // The frame is replaced and the maximum sizes are set to the measured text size, so
            // layout uses the text's extent.
            this.m_CurrentParseGifFrame = new FrameInfo();
            this.m_dMaxGifWidth = formattentext.Width;
            this.m_dMaxGifHeight = formattentext.Height;
            dc.Close();
        }
        /// <summary>
        /// 清除属性
        /// </summary>
        public void ClearCustomizeMotoionData()
        {
            // Only the list is cleared; the width, height, angle and transparency fields keep
            // their binding objects.
            m_CustomizeMotoionData.Clear();
        }

        protected List<MapItemImage.FrameInfo> m_InitialFrameInfoList;
        /// <summary>
        /// 加载图片
        /// </summary>
        public override bool LoadImage( string strImagePath )
        {
            // The list is recreated for each load, so it holds only the newly loaded frames.
            // SetObject returns to them when a key is unknown.
            m_InitialFrameInfoList = new List<MapItemImage.FrameInfo>();

            var result = base.LoadImage( strImagePath );

            // The snapshot holds the same frame objects as m_FrameList, not copies.
            this.m_FrameList.ForEach( frame =>
            {
                    m_InitialFrameInfoList.Add( frame );
            } );

            return result;
        }

        /// <summary>
        /// 添加自定义动画图片
        /// </summary>
        /// <param name="key"></param>
        /// <param name="uri"></param>
        public bool AddCustomizeMotoionData( string key, string uri )
        {
            // A duplicate key returns false without opening the file.
            if( this.m_CustomizeAnimationMotoionData.Keys.Contains( key ) == false )
            {
                Uri newUrl = new Uri( uri );

                FileStream fs = new FileStream( newUrl.LocalPath, FileMode.Open, FileAccess.Read );
                var bytes = new byte[fs.Length];
                fs.Read( bytes, 0, bytes.Length );
                // The first three bytes are compared with the GIF signature to choose between GIF
                // decoding and bitmap loading.
                var gifHeader = Encoding.ASCII.GetString( bytes, 0, 3 );
                var mapItem = new MapItemImage(m_Canvas);
                if( gifHeader == "GIF" )
                {
                    fs.Close();
                    mapItem.m_GifSourse = bytes;
                    // A GIF that fails to decode returns false, and no entry is added.
                    if( !mapItem.LoadGif( bytes ) )
                        return false;
                }
                else
                {
                    fs.Close();
                    BitmapImage newBitmapImage = null;
                    newBitmapImage = new BitmapImage();
                    newBitmapImage.BeginInit();
                    // OnLoad caching reads the image fully during EndInit.
                    newBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    newBitmapImage.UriSource = new System.Uri( uri, UriKind.RelativeOrAbsolute );
                    newBitmapImage.EndInit();
                    // A still image is given a single loop.
                    mapItem.m_iNumberOfLoops = 1;
                    mapItem.DrawImage( newBitmapImage );
                }

                this.m_CustomizeAnimationMotoionData.Add( key, mapItem );
                fs.Close();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 删除自定义动画
        /// </summary>
        /// <param name="key"></param>
        public bool DeleteCustomizeMotoionData( string key )
        {
            // Returns whether the key existed and was removed.
            if( this.m_CustomizeAnimationMotoionData.Keys.Contains( key ) == true )
            {
                this.m_CustomizeAnimationMotoionData.Remove( key );
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 更新
        /// </summary>
        public new void ReDraw()
        {
            base.ReDraw();
        }

        /// <summary>
        /// 获取图形
        /// </summary>
        /// <returns></returns>
        public override Visual GetShowObject()
        {
            return this;
        }

        /// <summary>
        /// CustomizeMapItem
        /// </summary>
        /// <param name="stream"></param>
        public override void SaveData( object sender, MemoryStream stream )
        {
            // The record is built in its own buffer so its total length is known, then written to
            // stream behind an 8-byte length. Fields in order: id, position, size, angle,
            // transparency, angle point, three limit pairs, binding list, image, bindings,
            // animations, limits, two flags, font, accuracy, unit, the int 12, then parent offsets
            // when a parent is set.
            MemoryStream memBank = new MemoryStream();

            var p = base.m_Canvas.CanvasMapItemManage.GetShowModel( this.GetType() );
            // The show-model id is written with bit 0x8000000 set.
            var id = (int)p | 0x8000000;

            var buf = System.BitConverter.GetBytes( id );
            memBank.Write( buf, 0, buf.Length );



            Point ptd = GetPoint();
            // The position is stored as a fraction of the canvas's actual size. Example: (300,150)
            // on a 1200x600 canvas gives 0.25 and 0.25.
            var showLeftPencentByte = System.BitConverter.GetBytes( ptd.X / base.m_Canvas.ActualWidth );
            var showTopPercentByte = System.BitConverter.GetBytes( ptd.Y / base.m_Canvas.ActualHeight );
            memBank.Write( showLeftPencentByte, 0, showLeftPencentByte.Length );
            memBank.Write( showTopPercentByte, 0, showTopPercentByte.Length );

            var d = m_dMaxGifWidth;
            var d1 = m_dMaxGifHeight;
            var d2 = m_CurrentParseGifFrame.m_Angle;
            var d3 = System.BitConverter.GetBytes( d );
            var d4 = System.BitConverter.GetBytes( d1 );
            var d5 = System.BitConverter.GetBytes( d2 );

            memBank.Write( d3, 0, d3.Length );
            memBank.Write( d4, 0, d4.Length );
            memBank.Write( d5, 0, d5.Length );
            var transparency = System.BitConverter.GetBytes( this.Transparency );
            memBank.Write( transparency, 0, transparency.Length );

            System.Windows.Point tempPoint = this.AnglePoint;
            var buff72 = System.BitConverter.GetBytes( tempPoint.X );
            var buff8 = System.BitConverter.GetBytes( this.AnglePoint.Y );
            memBank.Write( buff72, 0, buff72.Length );
            memBank.Write( buff8, 0, buff8.Length );

            //写入编辑器内部数据
            //宽度
            if( m_Width == null )
            {
                m_Width = new ReflexObject();
                m_Width.MinValue = -1;
                m_Width.MaxValue = -1;
                var buffWidthMin = System.BitConverter.GetBytes( m_Width.MinValue );
                var buffWidtnMax = System.BitConverter.GetBytes( m_Width.MaxValue );
                memBank.Write( buffWidthMin, 0, buffWidthMin.Length );
                memBank.Write( buffWidtnMax, 0, buffWidtnMax.Length );
                m_Width = null;
            }
            else
            {
                var buffWidthMin = System.BitConverter.GetBytes( m_Width.MinValue );
                var buffWidtnMax = System.BitConverter.GetBytes( m_Width.MaxValue );
                memBank.Write( buffWidthMin, 0, buffWidthMin.Length );
                memBank.Write( buffWidtnMax, 0, buffWidtnMax.Length );
            }
            //高度
            if( m_Height == null )
            {
                m_Height = new ReflexObject();
                m_Height.MinValue = -1;
                m_Height.MaxValue = -1;
                var buffHeightMin = System.BitConverter.GetBytes( m_Height.MinValue );
                var buffHeightMax = System.BitConverter.GetBytes( m_Height.MaxValue );
                memBank.Write( buffHeightMin, 0, buffHeightMin.Length );
                memBank.Write( buffHeightMax, 0, buffHeightMax.Length );
                m_Height = null;
            }
            else
            {
                var buffHeightMin = System.BitConverter.GetBytes( m_Height.MinValue );
                var buffHeightMax = System.BitConverter.GetBytes( m_Height.MaxValue );
                memBank.Write( buffHeightMin, 0, buffHeightMin.Length );
                memBank.Write( buffHeightMax, 0, buffHeightMax.Length );
            }
            //角度
            if( m_Angle == null )
            {
                m_Angle = new ReflexObject();
                m_Angle.MinValue = -1;
                m_Angle.MaxValue = -1;
                var buffAngleMin = System.BitConverter.GetBytes( m_Angle.MinValue );
                var buffAngleMax = System.BitConverter.GetBytes( m_Angle.MaxValue );
                memBank.Write( buffAngleMin, 0, buffAngleMin.Length );
                memBank.Write( buffAngleMax, 0, buffAngleMax.Length );
                m_Angle = null;
            }
            else
            {
                var buffAngleMin = System.BitConverter.GetBytes( m_Angle.MinValue );
                var buffAngleMax = System.BitConverter.GetBytes( m_Angle.MaxValue );
                memBank.Write( buffAngleMin, 0, buffAngleMin.Length );
                memBank.Write( buffAngleMax, 0, buffAngleMax.Length );
            }


            // A null list is written as a zero count.
            if( m_BindingPropertys == null )
            {
                m_BindingPropertys = new List<BindingPropertyEnum>();
                var buffBindingPropertyListCount = System.BitConverter.GetBytes( m_BindingPropertys.Count );
                memBank.Write( buffBindingPropertyListCount, 0, buffBindingPropertyListCount.Length );
                foreach( var bindingProperty in m_BindingPropertys )
                {
                    var buffBindingPropertyItem = System.BitConverter.GetBytes( (int)bindingProperty );
                    memBank.Write( buffBindingPropertyListCount, 0, buffBindingPropertyListCount.Length );
                }
                m_BindingPropertys = null;
            }
            else
            {
                var buffBindingPropertyListCount = System.BitConverter.GetBytes( m_BindingPropertys.Count );
                memBank.Write( buffBindingPropertyListCount, 0, buffBindingPropertyListCount.Length );
                foreach( var bindingProperty in m_BindingPropertys )
                {
                    var buffBindingPropertyItem = System.BitConverter.GetBytes( (int)bindingProperty );
                    memBank.Write( buffBindingPropertyItem, 0, buffBindingPropertyItem.Length );
                }
            }

            //图片写入
            MemoryStream informationStream = null;
            // GIF sources are written as their original bytes with a 64-bit length prefix.
            if(m_GifSourse != null)
            {
                buf = System.BitConverter.GetBytes( m_GifSourse.LongLength );
                memBank.Write( buf, 0, buf.Length );
                memBank.Write( m_GifSourse, 0, m_GifSourse.Length );
            }
            else
            {
                BitmapImage bmpImage = null;
                // Otherwise the first initial frame's bitmap is used: it is re-read from its file
                // when it has a URI, taken from its stream when it has none, and written as zero
                // length when neither is available.
                if( m_InitialFrameInfoList != null && m_InitialFrameInfoList.Count > 0)
                {
                    bmpImage = (BitmapImage)m_InitialFrameInfoList[0].m_Source;
                }
                if( bmpImage == null)
                    informationStream = new MemoryStream();
                else if( bmpImage.UriSource != null) // 从图片存放路径重读
                {
                    var informationBytes = File.ReadAllBytes( bmpImage.UriSource.LocalPath );
                    if(informationBytes != null)
                        informationStream = new MemoryStream( informationBytes );
                }
                else
                {
                    informationStream = bmpImage.StreamSource as MemoryStream;
                }

                if( informationStream == null )
                {
                    informationStream = new MemoryStream();
                }
                
                buf = System.BitConverter.GetBytes( informationStream.Length );
                memBank.Write( buf, 0, buf.Length );
                buf = new byte[informationStream.Length];
                informationStream.Seek( 0, SeekOrigin.Begin );
                informationStream.Read( buf, 0, buf.Length );
                memBank.Write( buf, 0, buf.Length );
            }

            //内部参数写入
            if( m_CustomizeMotoionData == null)
            {
                buf = BitConverter.GetBytes(0);
                memBank.Write( buf, 0, buf.Length );
            }
            else
            {
                buf = BitConverter.GetBytes(m_CustomizeMotoionData.Count);
                memBank.Write( buf, 0, buf.Length );

                // Each binding is written as an int length followed by its serialized bytes.
                foreach( var item in this.m_CustomizeMotoionData)
                {
                    buf = item.getObjectData();
                    buf = BitConverter.GetBytes( buf.Length );
                    memBank.Write( buf, 0, buf.Length );

                    buf = item.getObjectData();
                    memBank.Write( buf, 0, buf.Length );
                }
            }

            //动画列表
            if( m_CustomizeAnimationMotoionData == null )
            {
                buf = BitConverter.GetBytes( 0 );
                memBank.Write( buf, 0, buf.Length );
            }
            else
            {
                buf = BitConverter.GetBytes( m_CustomizeAnimationMotoionData.Count );
                memBank.Write( buf, 0, buf.Length );

                // Each animation entry is written as: key byte count, the UTF-16 key, a 64-bit
                // image length, then the image bytes.
                foreach( var item in this.m_CustomizeAnimationMotoionData)
                {
                    // 标识
                    buf = Encoding.Unicode.GetBytes( item.Key );
                    buf = BitConverter.GetBytes( buf.Length );
                    memBank.Write( buf, 0, buf.Length );

                    // key
                    buf = Encoding.Unicode.GetBytes( item.Key );
                    memBank.Write( buf, 0, buf.Length );

                    // 图片
                    MemoryStream streamBitmap = null;
                    BitmapImage bitmapImage = null;
                    if( item.Value.m_GifSourse != null)
                    {
                        streamBitmap = new MemoryStream( item.Value.m_GifSourse );
                    }
                    else
                    {
                        bitmapImage = (BitmapImage)item.Value.m_CurrentParseGifFrame.m_Source;
                        if( bitmapImage.UriSource == null )
                        {
                            streamBitmap = bitmapImage.StreamSource as MemoryStream;
                        }
                        else
                        {
                            //从图片存放路径重读
                            var specialFileBuffer = System.IO.File.ReadAllBytes(bitmapImage.UriSource.LocalPath);
                            if(specialFileBuffer != null)
                                streamBitmap = new MemoryStream( specialFileBuffer );
                        }
                    }

                    buf = System.BitConverter.GetBytes( streamBitmap.Length );
                    memBank.Write( buf, 0, buf.Length );
                    buf = new byte[streamBitmap.Length];
                    streamBitmap.Seek( 0, SeekOrigin.Begin );
                    streamBitmap.Read( buf, 0, buf.Length );
                    memBank.Write( buf, 0, buf.Length );
                }
            }

            //上下限列表
            if( m_DicStintProdp == null )
            {
                buf = BitConverter.GetBytes( 0 );
                memBank.Write( buf, 0, buf.Length );
            }
            else
            {
                // Each limit entry is an int property key followed by four doubles: source max,
                // source min, target max, target min.
                buf = BitConverter.GetBytes( m_DicStintProdp.Count );
                memBank.Write( buf, 0, buf.Length );

                foreach( var item in m_DicStintProdp )
                {
                    buf = BitConverter.GetBytes( (int)item.Key );
                    memBank.Write( buf, 0, buf.Length );

                    buf = BitConverter.GetBytes( item.Value.Key.MaxValue );
                    memBank.Write( buf, 0, buf.Length );
                    buf = BitConverter.GetBytes( item.Value.Key.MinValue );
                    memBank.Write( buf, 0, buf.Length );
                    buf = BitConverter.GetBytes( item.Value.Value.MaxValue );
                    memBank.Write( buf, 0, buf.Length );
                    buf = BitConverter.GetBytes( item.Value.Value.MinValue );
                    memBank.Write( buf, 0, buf.Length );
                }
            }
            // BitConverter writes each bool as a single byte, which LoadData relies on when it
            // offsets the font-length read by 2.
            buf = BitConverter.GetBytes( m_IsTopOrButtom );
            memBank.Write( buf, 0, buf.Length );

            buf = BitConverter.GetBytes( m_IsLeftOrRight );
            memBank.Write( buf, 0, buf.Length );

            var fontBuf = m_FontStyle.SaveFontStyle();
            buf = BitConverter.GetBytes( fontBuf.Length );
            memBank.Write( buf, 0, buf.Length );
            memBank.Write( fontBuf, 0, fontBuf.Length );


            // 数值使用，精度
            buf = BitConverter.GetBytes( m_ValueAccuracy );
            memBank.Write( buf, 0, buf.Length );
            // 数值使用，单位返回属性值及单位
            var TempUnitBuffer = Encoding.Default.GetBytes(m_ValueUnit);
            buf = BitConverter.GetBytes( TempUnitBuffer.Length );
            memBank.Write( buf, 0, buf.Length );
            memBank.Write( TempUnitBuffer, 0, TempUnitBuffer.Length );

            //是否有偏移中心点之外的代码
            buf = BitConverter.GetBytes( 12 );
            memBank.Write( buf, 0, buf.Length );

            // 新增
            if( Parent != null)
            {
                //存储相对 主图形
                var pp = Parent.GetPoint() - GetPoint();
                var bufptx = BitConverter.GetBytes( pp.X );
                var bufpty = BitConverter.GetBytes( pp.Y );

                memBank.Write( bufptx, 0, bufptx.Length );
                memBank.Write( bufpty, 0, bufpty.Length );
                //存储相对 中心
                var up = Parent.GetPoint() - AnglePoint;
                var bufAx = BitConverter.GetBytes( up.X );
                var bufAy = BitConverter.GetBytes( up.Y );

                memBank.Write( bufAx, 0, bufAx.Length );
                memBank.Write( bufAy, 0, bufAy.Length );
            }

            // memBank.Length is a long, so the prefix is 8 bytes.
            var lengthBuf = System.BitConverter.GetBytes( memBank.Length );
            stream.Write( lengthBuf, 0, lengthBuf.Length );
            stream.Write( memBank.ToArray(), 0, (int)memBank.Length );
        }
        /// <summary>
        /// 导入数据CustomizeMapItem
        /// </summary>
        /// <param name="bytes"></param>
        public override bool LoadData( byte[] bytes,bool isVersion=false )
        {
            // 跳过ID数据
            int index = 0;
            // The index counts 4-byte units, and each double advances it by 2. The id takes unit
            // 0, so showLeft is at byte 4, showTop at 12, and so on to maxAngle at 108; BindingSum
            // is at 116 and the binding list starts at 120.
            int intBytes = 4;
            index += 1;
            var showLeft = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var showTop = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var graphicWidth = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var graphicHeight = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var transAngle = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1; // 图形中未使用
            var transparency = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var anglePointX = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var anglePointY = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var minWidth = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var maxWidth = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var minHeight = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var maxHeight = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var minAngle = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var maxAngle = System.BitConverter.ToDouble( bytes, index * intBytes );
            index += 1 + 1;
            var BindingSum = System.BitConverter.ToInt32( bytes, index * intBytes );
            index += 1;

            // 调整透明度
            this.Transparency = transparency;

            var bindingPropertys = new List<BindingPropertyEnum>();
            // The whole binding list is bounds-checked before any entry is read.
            if( !IsRangeInside( bytes, (long)index * intBytes, (long)BindingSum * intBytes ) )
                return false;
            for( int i = 0; i < BindingSum; i++ )
            {
                bindingPropertys.Add( (BindingPropertyEnum)System.BitConverter.ToInt32( bytes, index * intBytes ) );
                index += 1;
            }
            this.m_BindingPropertys = bindingPropertys;

            // A -1 in either value of a pair means the property was unbound when saved, so no
            // binding object is created.
            if( minWidth != -1 && maxWidth != -1 )
            {
                this.m_Width = new ReflexObject();
                this.m_Width.MinValue = minWidth;
                this.m_Width.MaxValue = maxWidth;
            }
            if( minHeight != -1 && maxHeight != -1 )
            {
                this.m_Height = new ReflexObject();
                this.m_Height.MinValue = minHeight;
                this.m_Height.MaxValue = maxHeight;
            }

            if( minAngle != -1 && maxAngle != -1 )
            {
                this.m_Angle = new ReflexObject();
                this.m_Angle.MinValue = minAngle;
                this.m_Angle.MaxValue = maxAngle;
            }

            //图片数据长度
            var dataLength = (int)System.BitConverter.ToInt64( bytes, index * intBytes );

            index += 1 * 2;

            if( !IsRangeInside( bytes, (long)index * intBytes, dataLength ) )
                return false;

            // 加载图片
            string gifHeader = "";
            // An empty image leaves the current frames in place and applies only the saved size
            // and position.
            if( dataLength != 0 )
            {
                MemoryStream stream = new MemoryStream( bytes, index * intBytes, dataLength );
                gifHeader = Encoding.ASCII.GetString( stream.ToArray(), 0, 3 );
                if( gifHeader == "GIF" )
                {
                    // GIF图片
                    this.m_GifSourse = stream.ToArray();
                    if( !this.LoadGif( stream.ToArray() ) )
                        return false;

                    this.m_InitialFrameInfoList = new List<MapItemImage.FrameInfo>();
                    m_FrameList.ForEach( frame =>
                    {
                            m_InitialFrameInfoList.Add( frame );
                    });

                    // The decoded GIF is resized by its difference from the saved size.
                    var tempWidth = graphicWidth - this.m_dMaxGifWidth;
                    var tempHeight = graphicHeight - this.m_dMaxGifHeight;
                    SetSize( tempWidth, tempHeight, false, false );
                    SetPoint( new Point( showLeft, showTop ), true );
                    this.m_dImageHeight = graphicHeight;
                    this.m_dImageWidth = graphicWidth;
                }
                else
                {
                    // BMP图片
                    var bitmap = BitmapManager.GetSingleObject().GetStreamBitmapIamge( stream );
                    SetImage( bitmap );
                    this.m_dImageHeight = bitmap.Height;
                    this.m_dImageWidth = bitmap.Width;
                    // For bitmaps, the initial-frame list is the same list object as m_FrameList.
                    this.m_InitialFrameInfoList = this.m_FrameList;
                    m_CurrentParseGifFrame.m_Source = bitmap;
                }
            }
            this.m_dMaxGifWidth = graphicWidth;
            this.m_dMaxGifHeight = graphicHeight;
            SetPoint( new Point( showLeft, showTop ), true );
            this.m_CurrentParseGifFrame.m_dShowWidth = graphicWidth;
            this.m_CurrentParseGifFrame.m_dShowHeight = graphicHeight;

            //设置内部参数
            var customizeMotoionLength = System.BitConverter.ToInt32( bytes, index * intBytes + dataLength );
            index += 1;
            for( int i = 0; i < customizeMotoionLength; i++ )
            {
                var customizeItemLength = System.BitConverter.ToInt32( bytes, index * intBytes + dataLength );
                index += 1;

                if( !IsRangeInside( bytes, (long)index * intBytes + dataLength, customizeItemLength ) )
                    return false;

                var reflexObj = new ReflexObject();
                var buf = new byte[customizeItemLength];

                Array.Copy( bytes, index * intBytes + dataLength, buf, 0, buf.Length );
                //根据数据变化读取长度
                dataLength += customizeItemLength;

                reflexObj.SetObjectData( buf );
                this.m_CustomizeMotoionData.Add( reflexObj );
            }

            //动画集合
            customizeMotoionLength = System.BitConverter.ToInt32( bytes, index * intBytes + dataLength );
            index += 1;
            for( int i = 0; i < customizeMotoionLength; i++ )
            {
                var customizeLenght = System.BitConverter.ToInt32( bytes, index * intBytes + dataLength );
                index += 1;
                if( !IsRangeInside( bytes, (long)index * intBytes + dataLength, customizeLenght ) )
                    return false;
                // The key is UTF-16 text of the stored byte length. The 64-bit image length that
                // follows takes two index units.
                string str = Encoding.Unicode.GetString( bytes, index * intBytes + dataLength, customizeLenght );
                dataLength += customizeLenght;
                var customizeItemLength = (int)System.BitConverter.ToInt64( bytes, index * intBytes + dataLength );
                index += 1 * 2;

                if( !IsRangeInside( bytes, (long)index * intBytes + dataLength, customizeItemLength ) )
                    return false;

                MemoryStream stream = new MemoryStream( bytes, index * intBytes + dataLength, customizeItemLength );
                gifHeader = Encoding.ASCII.GetString( stream.ToArray(), 0, 3 );
                MapItemImage map = new MapItemImage(m_Canvas);
                if( gifHeader == "GIF" )
                {
                    // Gif
                    if( !map.LoadGif( stream.ToArray() ) )
                        return false;
                    map.m_GifSourse = stream.ToArray();
                }
                else
                {
                    // Image
                    var bitmap = BitmapManager.GetSingleObject().GetStreamBitmapIamge( stream );
                    map.AddImage( bitmap );
                }
                dataLength += customizeItemLength;
                this.m_CustomizeAnimationMotoionData.Add( str, map );
            }

            //加载上下限
            customizeMotoionLength = System.BitConverter.ToInt32( bytes, index * intBytes + dataLength );
            index += 1;
            this.m_DicStintProdp = new Dictionary<BindingPropertyEnum, KeyValuePair<StintProperty, StintProperty>>();
            for( int i = 0; i < customizeMotoionLength; i++ )
            {
                var bindingName = (BindingPropertyEnum)System.BitConverter.ToInt32( bytes, index * intBytes + dataLength );
                index += 1;
                var maxNumber = System.BitConverter.ToDouble( bytes, index * intBytes + dataLength );
                index += 1*2;
                var minNumber = System.BitConverter.ToDouble( bytes, index * intBytes + dataLength );
                index += 1*2;
                var sourseStintProperty = new StintProperty( maxNumber, minNumber );
                maxNumber = System.BitConverter.ToDouble( bytes, index * intBytes + dataLength );
                index += 1*2;
                minNumber = System.BitConverter.ToDouble( bytes, index * intBytes + dataLength );
                index += 1*2;
                var targetStintProperty = new StintProperty( maxNumber, minNumber );
                // If a property appears twice, the first entry read is kept.
                if( !m_DicStintProdp.ContainsKey( bindingName ) )
                {
                    m_DicStintProdp.Add( bindingName, new KeyValuePair<StintProperty, StintProperty>( sourseStintProperty, targetStintProperty ) );
                }
            }
            //加载字体设置
            this.m_IsTopOrButtom = System.BitConverter.ToBoolean( bytes, index * intBytes + dataLength );
            this.m_IsLeftOrRight = System.BitConverter.ToBoolean( bytes, index * intBytes + dataLength + 1 );

            this.m_dImageHeight = graphicHeight;
            this.m_dImageWidth = graphicWidth;

            var fontSstyleLength = System.BitConverter.ToInt32( bytes, index * intBytes + dataLength + 2 );
            index += 1;
            if( !IsRangeInside( bytes, (long)index * intBytes + dataLength + 2, fontSstyleLength ) )
                return false;
            var buf1 = new byte[ fontSstyleLength ];
            Array.Copy( bytes, index * intBytes + dataLength + 2, buf1, 0, buf1.Length );
            this.m_FontStyle.LoadFontStyle( buf1 );
            // From here the cursor is an absolute byte offset instead of index units.
            var indexTemp = index * intBytes + dataLength + 2 + fontSstyleLength;

            //数值

            m_ValueAccuracy = System.BitConverter.ToInt32( bytes, indexTemp );
            indexTemp += 4;
            var characterLength = System.BitConverter.ToInt32( bytes, indexTemp );
            indexTemp += 4;
            if( !IsRangeInside( bytes, indexTemp, characterLength ) )
                return false;
            m_ValueUnit = Encoding.Default.GetString( bytes, indexTemp, characterLength );
            indexTemp += characterLength;

            //设置中心偏移点，因为角度变化而导致的中心点偏移
            this.AnglePoint = new Point( anglePointX, anglePointY );

            //设置上下点和左右点的偏移
            if( isVersion )
            {
                // Parent offsets are read only for versioned data whose marker is at most 12 and
                // which has 32 more bytes. The Parent setter consumes them when a parent is
                // assigned.
                var isJF = System.BitConverter.ToInt32( bytes, indexTemp );
                indexTemp += 4;
                if( isJF <= 12 && IsRangeInside( bytes, indexTemp, 4 * 8 ) )
                {
                    //上下偏移
                    var parentOffsetX = System.BitConverter.ToDouble( bytes, indexTemp );
                    indexTemp += 1 * 8;
                    var parentOffsetY = System.BitConverter.ToDouble( bytes, indexTemp );
                    indexTemp += 1 * 8;
                    m_onParentPoitn = new Point( parentOffsetX, parentOffsetY );

                    //中心偏移
                    var parentAngleOffsetx = System.BitConverter.ToDouble( bytes, indexTemp );
                    indexTemp += 1 * 8;
                    var parentAngleOffsety = System.BitConverter.ToDouble( bytes, indexTemp );
                    indexTemp += 1 * 8;
                    m_onParentAnglePoint = new Point( parentAngleOffsetx, parentAngleOffsety );
                }
            }
            this.ReDraw();

            return true;

        }

        private Point? m_onParentPoitn = null;
        private Point? m_onParentAnglePoint = null;

        /// <summary>
        /// Uses long arithmetic so offset plus length cannot overflow. Example: a 100-byte buffer
        /// with offset 96 and length 8 gives false.
        /// </summary>
        private static bool IsRangeInside( byte[] bytes, long offset, long length )
        {
            return offset >= 0 && length >= 0 && offset + length <= bytes.Length;
        }

        private void SetImage( BitmapImage mapItemImage )
        {
            DrawImage( mapItemImage );
            ReDraw();
        }
        /// <summary>
        /// 设置宽度
        /// </summary>
        /// <param name="value"></param>
        public void SetCellWidth( double value )
        {
            // Sets an absolute size directly, bypassing the Width setter and its limit mapping.
            base.SetSize( new Size( value, this.Height ), true );
        }
        /// <summary>
        /// 设置高度
        /// </summary>
        /// <param name="value"></param>
        public void SetCellHeight( double value )
        {
           base.SetSize( new Size( this.Width, value ), true );
        }
        /// <summary>
        /// 设置角度
        /// </summary>
        /// <param name="value"></param>
        public void SetCellAngle( double value )
        {
            SetAngle(value);
        }
        /// <summary>
        /// 操作自定义单元格打开编辑框
        /// </summary>
        /// <param name="sender"></param>
        public void OperatingCanvas( object sender )
        {
            // Turns off editing for every area item on the canvas and turns it on for every
            // customize cell.
            for( int i = 0; ( (MapCanvas)sender ).Children.Count > i; i++ )
            {
                if( ((MapCanvas)sender).Children[i].GetType().BaseType == typeof( MapItemArea ) )
                {
                    ((MapItemArea)((MapCanvas)sender).Children[i]).IsCanEdit = false;
                }
                else if( ((MapCanvas)sender).Children[i] is MapItemArea )
                {
                    ((MapItemArea)((MapCanvas)sender).Children[i]).IsCanEdit = false;
                }
                else if( ( (MapCanvas)sender ).Children[i] is MapCustomizeCell )
                {
                    ( (MapItemImage)( (MapCanvas)sender ).Children[i] ).IsCanEdit = true;
                }
            }
        }


        /// <summary>
        /// 复位Cell
        /// </summary>
        public void RecoveryCell()
        {
            // Resets to the source image's natural size, with the rotation centre in its middle.
            // Example: 80x40 gives an angle point of (40,20). The angle is reset through the Angle
            // setter, so any angle limits map the 0.
            var width = m_CurrentParseGifFrame.m_Source.Width;
            var height = m_CurrentParseGifFrame.m_Source.Height;
            base.SetSize( new Size( width, height ), false );
            this.AnglePoint = new Point( width / 2, height / 2 );
            this.Angle = 0;
            this.ReDraw();
        }

        public void ChangeBinding(string oldKey, string newKey)
        {
            // Does nothing when oldKey is absent. Otherwise the same image object moves to newKey.
            if( m_CustomizeAnimationMotoionData.ContainsKey( oldKey ))
            {
                var item = m_CustomizeAnimationMotoionData[oldKey];
                this.m_CustomizeAnimationMotoionData.Remove( oldKey );
                m_CustomizeAnimationMotoionData.Add( newKey, item );
            }
        }

        public IMouseAction Clone()
        {
            // Returns a new empty cell on the same canvas; none of this cell's state is copied.
            return new MapCustomizeCell( m_Canvas );
        }
    }
}
