/*
 * Draws time-based value curves for one or more keyed data series inside a sub-rectangle of a map
 * cell, with an optional value axis, and saves and loads its settings as binary. Values arrive
 * through SetShowValue or AddPointInfo and are kept per key in time-stamped lists. ReDraw maps
 * each point's time difference to x using TimeLength and DragDifference, and its value to y
 * between StartValue and EndValue; it then draws segments, edge lines and dots, and drops points
 * whose difference reaches TimeLength. The main series uses Key and LineColor, while extra series
 * are drawn only when ValuesAndColor holds their key. A drag through StartMoveTimeAxis,
 * MoveTimeAxis and EndMoveTimeAxis shifts DragDifference and finishes by raising
 * EventLoadHistoryPointValue, and SaveData and LoadData share one field order that ends in a
 * versioned tail.
 */
namespace WelneTro.MapCtrl
{
    using System;
using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.IO;
    using System.Linq;
    using System.Globalization;
using System.Text;
using SyvoRo.Windows.Controls;

    /// <summary>
    /// Two coordinate bases meet here. Point positions come from m_CurrentParseGifFrame's show
    /// offsets plus GetShowRect, while ReDraw's clipping tests add GetPoint() to GetShowRect.
    /// Appearance setters set the IsChange flag.
    /// </summary>
    public class MapCurveView : MapCustomizeBaseCell
    {
        private string m_PropertyNames;
        private double m_infoValue;
        /// <summary>
        /// Each side is a fraction of the cell's maximum width or height rather than a pixel
        /// margin; GetShowRect turns it into the curve rectangle.
        /// </summary>
        private Thickness m_ShowScanlRect;
        private double m_EndValue;
        private double m_StartValue;
        private double m_IntervalValue;
        private bool m_IsDisplayCalibration;
        /// <summary>
        /// Raised by EndMoveTimeAxis with this view as its argument once a time-axis drag finishes.
        /// </summary>
        public event System.Action<MapCurveView> EventLoadHistoryPointValue;

        public MapCurveView(MapCanvas mapCanvas)
            : base(mapCanvas)
        {
        }

        /// <summary>
        /// Collects the keys from which ReDraw has dropped expired points; CleanPoint removes a key
        /// from it.
        /// </summary>
        private List<string> m_Usekey = new List<string>();
        /// <summary>
        /// After assignment through the ValuesAndColor setter this never holds the main Key,
        /// because the setter moves that entry's color into m_LineColor.
        /// </summary>
        private Dictionary<string, Color> m_ValuesAndColor = new Dictionary<string, Color>();
        /// <summary>
        /// 多个值 key: path+val value:线条色
        /// </summary>
        public Dictionary<string, Color> ValuesAndColor
        {
            get { return m_ValuesAndColor; }
            // The assigned dictionary is modified in place. Example: {a: Red, b: Green} with Key b
            // sets LineColor to Green and stores {a: Red}. With Key c, the first enumerated entry
            // a becomes the main key instead: its color goes to LineColor, the canvas is asked to
            // change this item's key to a, and a is removed.
            set {
                if (!value.ContainsKey(this.Key))
                {
                    // An empty dictionary has no first element, so ToList()[0] throws
                    // ArgumentOutOfRangeException here; a null value already throws at ContainsKey
                    // above.
                    string mainkey = value.ToList()[0].Key;
                    this.m_LineColor = value[mainkey];
                    this.m_Canvas.ChanageMapItemKey(this, mainkey, null);
                    value.Remove(mainkey);
                }
                else {
                    this.m_LineColor = value[this.Key];
                    value.Remove(this.Key);
                }

                // IsChange is raised only when a different dictionary instance is assigned;
                // reassigning the same instance still strips the main key but leaves the flag
                // alone.
                if (value != this.m_ValuesAndColor)
                    this.IsChange = true;
                this.m_ValuesAndColor = value;
            }
        }
        /// <summary>
        /// Kept at zero or below by MoveTimeAxis. It is passed to GetDifferenceTime wherever a
        /// point's time is turned into a position or compared with TimeLength.
        /// </summary>
        public double m_DragDifference = 0;
        /// <summary>
        /// 拖动差值(负数)
        /// </summary>
        public double DragDifference
        {
            get { return m_DragDifference; }
        }
        /// <summary>
        /// 要曲线显示的区域
        /// </summary>
        /// <value>The show scanl rect.</value>
        public Thickness ShowScanlRect
        {
            get { return m_ShowScanlRect; }
            set
            {
                m_ShowScanlRect = value;
                // Unlike StartValue and the other compare-first setters, this one flags IsChange
                // even when the value is unchanged.
                this.IsChange = true;
            }
        }

        private int m_FontSize = 10;
        /// <summary>
        /// 获取或设置刻度文字大小
        /// </summary>
        /// <value>The size of the font.</value>
        public int FontSize
        {
            get { return m_FontSize; }
            set
            {
                m_FontSize = value;
                this.IsChange = true;
            }
        }

        /// <summary>
        /// Gets or sets the length of the time.
        /// </summary>
        /// <value>The length of the time.</value>
        public int TimeLength { get; set; }
        public double StartValue
        {
            get { return m_StartValue; }
            set
            {
                // IsChange is set only when the value actually differs; EndValue,
                // IsDisplayCalibration and IntervalValue follow the same pattern.
                if (m_StartValue != value)
                    this.IsChange = true;
                this.m_StartValue = value;
            }
        }
        public double EndValue
        {
            get { return m_EndValue; }
            set
            {
                if (m_EndValue != value)
                    this.IsChange = true;
                this.m_EndValue = value;
            }
        }
        public bool IsDisplayCalibration
        {
            get { return m_IsDisplayCalibration; }
            set
            {
                if (m_IsDisplayCalibration != value)
                    this.IsChange = true;
                this.m_IsDisplayCalibration = value;
            }
        }
        public double IntervalValue
        {
            get { return m_IntervalValue; }
            set
            {
                if (m_IntervalValue != value)
                    this.IsChange = true;
                this.m_IntervalValue = value;
            }
        }
        private double m_LineThickness = 1;
        public double LineThickness
        {
            get { return m_LineThickness; }
            set
            {
                m_LineThickness = value;
                this.IsChange = true;
            }
        }
        private Color m_LineColor = System.Windows.Media.Colors.Yellow;
        public Color LineColor
        {
            get { return m_LineColor; }
            set
            {
                m_LineColor = value;
                this.IsChange = true;
            }
        }
        private Color m_AxisColor = System.Windows.Media.Colors.Blue;
        public Color AxisColor
        {
            get { return m_AxisColor; }
            set
            {
                m_AxisColor = value;
                this.IsChange = true;
            }
        }

        private Color m_DotColor = System.Windows.Media.Colors.Red;
        /// <summary>
        /// 感叹号的颜色
        /// </summary>
        public Color DotColor
        {
            get
            {
                return m_DotColor;
            }
            set
            {
                m_DotColor = value;
                this.IsChange = true;
            }
        }

        //当前URI对应的实际值的PropertyPath 需要转为string在控件中呈现
        public string PropertyNames
        {
            get
            {
                return m_PropertyNames;
            }
            set
            {
                m_PropertyNames = value;
            }
        }
        /// <summary>
        /// Used both as the radius of each drawn dot and as the hit tolerance in GetPointPointInfo.
        /// </summary>
        int m_Doat = 3;
        /// <summary>
        /// 感叹号直径
        /// </summary>
        /// <value>The doat.</value>
        public int Doat
        {
            get
            {
                return m_Doat;
            }
        }

        //刻度(cycle)   多少刻度写一个值(uint)  起点(value)   到达点(value)  
        /// <summary>
        /// 值集合
        /// </summary>
        Dictionary<string, List<CurvePointInfo>> m_diclistPointInfo = new Dictionary<string, List<CurvePointInfo>>();
        /// <summary>
        /// 添加点显示值
        /// </summary>
        /// <param name="key">Data key.</param>
        /// <param name="data">Data.</param>
        public void AddPointInfo(string key, double data)
        {
            // TryGetValue hands back the existing list by reference, so the Add below extends it;
            // a new list is created only for an unseen key. ReDraw connects points in list order,
            // and this overload always appends with the current time.
            List<CurvePointInfo> listpoint = null;
            if (!m_diclistPointInfo.TryGetValue(key, out listpoint))
            {
                listpoint = new List<CurvePointInfo>();
            }
            CurvePointInfo curvePoint = new CurvePointInfo();
            curvePoint.ProduceTime = DateTime.Now;
            curvePoint.ProduceValue = data;
            listpoint.Add(curvePoint);
            // Remove followed by Add re-stores the list under the same key; for an existing key it
            // is the same list object, and for a new key this inserts it.
            m_diclistPointInfo.Remove(key);
            m_diclistPointInfo.Add(key, listpoint);
        }

        public Rect GetShowRect()
        {
            // Converts the fractional margins to pixels against m_dMaxGifWidth and
            // m_dMaxGifHeight. Example: max width 400, Left 0.1 and Right 0.2 give left 40 and
            // width 400 − 80 − 40 = 280; Top and Bottom work the same way vertically.
            double top = m_ShowScanlRect.Top * m_dMaxGifHeight;
            double left = m_ShowScanlRect.Left * m_dMaxGifWidth;
            double width = m_dMaxGifWidth - m_dMaxGifWidth * m_ShowScanlRect.Right - left;
            double height = m_dMaxGifHeight - m_dMaxGifHeight * m_ShowScanlRect.Bottom - top;
            return new Rect(left, top, width, height);
        }
        /// <summary>
        /// 清除某属性的点
        /// </summary>
        public void CleanPoint(string key)
        {
            // Only the point list and the m_Usekey entry go; the cached last point for this key in
            // m_dicLastPoint stays.
            this.m_diclistPointInfo.Remove(key);
            this.m_Usekey.Remove(key);
        }
        /// <summary>
        /// 添加点显示值
        /// </summary>
        /// <param name="time">产生时间</param>
        /// <param name="data">数据值</param>
        public void AddPointInfo(string key, DateTime time, double data)
        {
            CurvePointInfo curvePoint = new CurvePointInfo();
            curvePoint.ProduceTime = time;
            curvePoint.ProduceValue = data;
            List<CurvePointInfo> listpoint = null;
            if (!m_diclistPointInfo.TryGetValue(key, out listpoint))
            {
                listpoint = new List<CurvePointInfo>();
            }
            // A point counts as a duplicate when an existing one has the same value and the same
            // time truncated to the second. Two samples of 3.0 stamped 0.3 s and 0.9 s into the
            // same second keep only the first. New points are appended rather than inserted, so
            // out-of-order times need SortAllDevicePointValueData before drawing.
            bool hasSaved = false;
            foreach (var item in listpoint)
            {
                //精度到秒
                if (item.ProduceTime.Year == time.Year)
                    if (item.ProduceTime.Month == time.Month)
                        if (item.ProduceTime.Day == time.Day)
                            if (item.ProduceTime.Hour == time.Hour)
                                if (item.ProduceTime.Minute == time.Minute)
                                    if (item.ProduceTime.Second == time.Second)
                                        if (item.ProduceValue == data)
                                        {
                                            hasSaved = true;
                                            break;
                                        }

            }
            if (!hasSaved)
            {
                listpoint.Add(curvePoint);
                m_diclistPointInfo.Remove(key);
                m_diclistPointInfo.Add(key, listpoint);
            }
        }

        /// <summary>
        /// 给所有的data进行排序，并缓存发送下来的最后一个Point
        /// </summary>
        public void SortAllDevicePointValueData()
        {
            // Sorts every list in place, ascending by ProduceTime, then rebuilds the dictionary
            // around the same list objects; List.Sort is not stable, so points with equal times
            // may swap places.
            Dictionary<string, List<CurvePointInfo>> newDic = new Dictionary<string, List<CurvePointInfo>>();
            foreach (var keys in m_diclistPointInfo)
            {
                keys.Value.Sort(new Comparison<CurvePointInfo>((newtime, oldtime) =>
                {
                    return newtime.ProduceTime.CompareTo(oldtime.ProduceTime);
                }));
                newDic.Add(keys.Key, keys.Value);
            }
            m_diclistPointInfo = newDic;
        }

        public override void SetBingding(string keyString, string propertyName)
        {
            // Stores the property name and key, then adds this item to the canvas's
            // DicUiClassMapItem list for keyString, creating that list when the key is absent.
            m_PropertyNames = propertyName;
            this.Key = keyString;
            List<MapItem> listUiClass = new List<MapItem>();
            if (m_Canvas.DicUiClassMapItem.TryGetValue(keyString, out listUiClass))
            {
                // If the key exists but maps to a null list, this item is not registered.
                if (listUiClass != null)
                {
                    listUiClass.Add(this);
                }
            }
            else
            {
                m_Canvas.DicUiClassMapItem.Add(keyString, new List<MapItem>() { this });
            }
        }

        private double getScanlLeft(CurvePointInfo left)
        {
            Rect rect = GetShowRect();
            double nowTimedifference = left.GetDifferenceTime(this.DragDifference);

            // The x scale is pixels per unit of TimeLength, so TimeLength must be nonzero.
            // Example: width 300, TimeLength 60 and a time difference of 20 give 300 / 60 × 20 =
            // 100 px right of the rectangle's left edge. A difference equal to TimeLength lands on
            // the right edge.
            double overLen = rect.Width / TimeLength;
            double overValue = overLen * nowTimedifference;
            return this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left + overValue;
        }


        /// <summary>
        /// 获取刻度对应的高度像素点
        /// </summary>
        private double getScanlTop(CurvePointInfo topinfo)
        {
            Rect rect = GetShowRect();

            double overValue = 0;

            // StartValue maps to the rectangle's bottom and EndValue to its top, which requires
            // EndValue to differ from StartValue. Example: Start 0, End 100, height 200, rect.Top
            // 10, frame top 0: a value of 25 gives 10 + 200 − 25 × 2 = 160.
            double valWidth = this.EndValue - this.StartValue;
            double valLen = rect.Height / valWidth;

            double nowtopvalue = topinfo.ProduceValue - StartValue;

            if (nowtopvalue < valWidth)
            {
                overValue = this.m_CurrentParseGifFrame.m_dShowTop + rect.Top + rect.Height - nowtopvalue * valLen; ;
            }

            // Out-of-range values are pinned, at or below StartValue to the bottom edge and at or
            // above EndValue to the top edge; these checks run after the linear formula and
            // override it.
            if (topinfo.ProduceValue <= StartValue)
            {
                overValue = this.m_CurrentParseGifFrame.m_dShowTop + rect.Top + rect.Height;
            }
            else if (topinfo.ProduceValue >= EndValue)
            {
                overValue = this.m_CurrentParseGifFrame.m_dShowTop + rect.Top;
            }
            return overValue;
        }

        bool m_Candraw = true;
        /// <summary>
        /// 重绘
        /// </summary>
        public override void ReDraw()
        {
            // While m_Candraw is false the method returns before RenderOpen, so nothing is
            // redrawn.
            if (!m_Candraw)
            {
                return;
            }

            // Each key's series is drawn in passes: segments between consecutive points, a
            // horizontal line from the first point to the right edge, a horizontal line from the
            // last visible point to the left edge, and then dots, during which expired points are
            // removed. Axis ticks follow once every series is done.
            using (DrawingContext drawingContext = this.RenderOpen())
            {
                DrawImage(drawingContext);

                List<Point> cachPoint = new List<Point>();

                foreach (var infoKey in this.m_diclistPointInfo)
                {
                    List<CurvePointInfo> CurvePoint = infoKey.Value;

                    // Segments: each point after the first is joined to its predecessor in list
                    // order.
                    for (int i = 0; i < CurvePoint.Count; i++)
                    {
                        var point = CurvePoint[i];
                        double curveLeft = getScanlLeft(point);
                        double curveTop = getScanlTop(point);

                        if (i > 0)
                        {
                            var lastPoint = CurvePoint[i - 1];
                            var lastLeft = new Point(this.getScanlLeft(lastPoint), this.getScanlTop(lastPoint));
                            var nowPoint = new Point(curveLeft, curveTop);

                            var rect = this.GetShowRect();

                            var pointnow11 = this.GetPoint();

                            // Both ends are clamped only against the right and bottom edges of
                            // GetShowRect offset by GetPoint(). The test below handles the left
                            // and top, skipping the whole segment when the current point lies at
                            // or left of the left edge, or at or above the top edge.
                            if (lastLeft.X > rect.X + pointnow11.X + rect.Width)
                            {
                                lastLeft.X = rect.X + pointnow11.X + rect.Width;
                            }
                            if (lastLeft.Y > rect.Y + pointnow11.Y + rect.Height)
                            {
                                lastLeft.Y = rect.Y + pointnow11.Y + rect.Height;
                            }
                            if (nowPoint.X > rect.X + pointnow11.X + rect.Width)
                            {
                                nowPoint.X = rect.X + pointnow11.X + rect.Width;
                            }
                            if (nowPoint.Y > rect.Y + pointnow11.Y + rect.Height)
                            {
                                nowPoint.Y = rect.Y + pointnow11.Y + rect.Height;
                            }

                            if (curveLeft > rect.X + pointnow11.X && rect.Y + pointnow11.Y < curveTop)
                            {
                                // The main Key draws in m_LineColor, and other keys draw only if
                                // ValuesAndColor has a color for them, so a key with points but no
                                // color is not drawn.
                                if (Key == infoKey.Key)
                                {
                                    drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.m_LineColor), this.m_LineThickness), lastLeft, nowPoint);
                                }
                                else if (m_ValuesAndColor.ContainsKey(infoKey.Key))
                                {
                                    drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.m_ValuesAndColor[infoKey.Key]), this.m_LineThickness), lastLeft, nowPoint);
                                }
                            }
                        }
                    }

                    /*
                     * 取出该生命周期内最后一个点
                     * 开始绘制
                     * */


                    CurvePointInfo cachLast = null;
                    // m_dicLastPoint keeps the last point of each key in list order across frames.
                    // Once the dots pass has emptied a list, the tail line can still be placed
                    // from the last known point.
                    if (CurvePoint.Count > 0)
                    {
                        cachLast = CurvePoint[CurvePoint.Count - 1];

                        if (!m_dicLastPoint.ContainsKey(infoKey.Key))
                        {
                            m_dicLastPoint.Add(infoKey.Key, cachLast);
                        }
                        else
                        {
                            this.m_dicLastPoint[infoKey.Key] = cachLast;
                        }


                    }
                    else
                    {
                        this.m_dicLastPoint.TryGetValue(infoKey.Key, out cachLast);
                    }

                    // When the cached point has aged to TimeLength or beyond, its ProduceTime is
                    // rewritten to now minus TimeLength. It is the same object held in
                    // m_dicLastPoint, so the change persists.
                    if (cachLast.GetDifferenceTime(this.DragDifference) >= this.TimeLength)
                    {
                        cachLast.ProduceTime = DateTime.Now.AddSeconds(this.TimeLength * -1);
                    }

                    double curLeft = getScanlLeft(cachLast);
                    double curTop = getScanlTop(cachLast);

                    // 开始 刚点显示到 记录到的第一个数据值
                    double startLeft = 0;
                    double startTop = 0;
                    // The first point's position is clamped into the rectangle (offset by
                    // GetPoint) on all four sides; with an empty list it starts from (0, 0) before
                    // clamping.
                    if (CurvePoint.Count > 0)
                    {
                        startLeft = getScanlLeft(CurvePoint[0]);
                        startTop = getScanlTop(CurvePoint[0]);
                    }
                    if (startLeft < this.GetPoint().X + this.GetShowRect().X)
                    {
                        var x = this.GetPoint();
                        startLeft = x.X + this.GetShowRect().X;
                    }
                    if (startTop < this.GetPoint().Y + this.GetShowRect().Y)
                    {
                        var x = this.GetPoint();
                        startTop = x.Y + this.GetShowRect().Y;
                    }

                    if (startLeft > this.GetShowRect().X + this.GetPoint().X + this.GetShowRect().Width)
                    {
                        var x = this.GetShowRect();
                        startLeft = x.X + this.GetPoint().X + this.GetShowRect().Width;
                    }

                    if (startTop > this.GetShowRect().Y + this.GetPoint().Y + this.GetShowRect().Height)
                    {
                        var x = this.GetShowRect();
                        startTop = x.Y + this.GetPoint().Y + this.GetShowRect().Height;
                    }

                    drawStartLocus(infoKey.Key, drawingContext, new Point(startLeft,startTop));

                    // The tail point starts as the cached last point and is then replaced by every
                    // list point lying right of the left edge and below the top edge, so it ends
                    // as the last such point in list order.
                    var rect2 = this.GetShowRect();
                    var pointnow = this.GetPoint();
                    //曲线出口不能大于曲线区域
                    foreach (var item in CurvePoint)
                    {
                        var t1 = getScanlLeft(item);
                        var t2 = getScanlTop(item);
                        if (t1 > rect2.X + pointnow.X && t2 > rect2.Y + pointnow.Y)
                        {
                            curLeft = t1;
                            curTop = t2;
                        }
                    }

                    // Only the left and top sides are clamped here, unlike the start point.
                    if (curLeft < rect2.X + pointnow.X)
                    {
                        curLeft = rect2.X + pointnow.X;
                    }
                    if (curTop < rect2.Y + pointnow.Y)
                    {
                        curTop = rect2.Y + pointnow.Y;
                    }

                    // drawOverLocus runs from this point to the rectangle's left edge.
                    drawOverLocus(infoKey.Key, drawingContext, new Point(curLeft, curTop));

                  
                    //绘制点 给定绘制时间期限
                    for (int i=0;i<CurvePoint.Count;i++)
                    {
                        CurvePointInfo curpoint = CurvePoint[i];
                        double curveLeft = getScanlLeft(curpoint);
                        double curveTop = getScanlTop(curpoint);
                        // Points younger than TimeLength get a dot if they lie right of the left
                        // edge and below the top edge. Their screen position goes into ValuePoint,
                        // even when the dot is not drawn, for the hit tests in GetPointPointInfo
                        // and MouseOnItem.
                        if (curpoint.GetDifferenceTime(this.DragDifference) < this.TimeLength)
                        {
                            Ellipse cePoint = new System.Windows.Shapes.Ellipse();
                            var rect3 = this.GetShowRect();
                            var point3 = this.GetPoint();
                            if (curveLeft > rect3.X + point3.X && curveTop > rect3.Y + point3.Y)
                                drawingContext.DrawEllipse(new System.Windows.Media.SolidColorBrush(this.m_DotColor), null, new Point(curveLeft, curveTop), this.m_Doat, this.m_Doat);

                            curpoint.ValuePoint = new Point(curveLeft, curveTop);
                        }
                        else if (curpoint.GetDifferenceTime(this.DragDifference) >= this.TimeLength)
                        {
                            // Older points are removed from the live list, and i-- keeps the loop
                            // from skipping the element that moves into slot i; the key is
                            // recorded once in m_Usekey.
                            CurvePoint.RemoveAt(i);
                            i--;
                            //不能被重新索引
                            if (!this.m_Usekey.Contains(infoKey.Key))
                                m_Usekey.Add(infoKey.Key);
                        }
                    }
                }

                if (IsDisplayCalibration)
                {
                    // Integer truncation gives the tick count, and IntervalValue must be nonzero.
                    // Example: Start 0, End 100, Interval 20 gives count 5; index 0 is skipped, so
                    // ticks appear at 20, 40, 60 and 80, while 0 and 100 come from
                    // drawStartAndEndValue. Interval 30 gives count 3 and ticks at 30 and 60.
                    int count = (int)((EndValue - StartValue) / IntervalValue);
                    for (int i = 0; i < count; i++)
                    {
                        if (i != 0)
                            this.drawCoordinate(drawingContext, i);
                    }

                    drawStartAndEndValue(drawingContext);
                }
                DrawUnboundItem(drawingContext);
                drawingContext.Close();
            }
        }
        /// <summary>
        /// Holds the last point per key even after expiry has emptied that key's list; CleanPoint
        /// does not clear it.
        /// </summary>
        Dictionary<string, CurvePointInfo> m_dicLastPoint = new Dictionary<string, CurvePointInfo>();

        public Dictionary<string, CurvePointInfo> m_dicStartPoint = new Dictionary<string, CurvePointInfo>();
        /// <summary>
        /// Draws a horizontal line from the given point to the area's right edge. Keys other than
        /// the main one are drawn only when they exist in m_ValuesAndColor.
        /// </summary>
        private void drawStartLocus(string key, DrawingContext drawingContext, Point point)
        {
            // The end x is where getScanlLeft places a point whose time difference equals
            // TimeLength, which is the rectangle's right edge.
            Rect rect = GetShowRect();
            if (key == this.m_Key)
            {
                drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.m_LineColor), this.m_LineThickness), point,
                    new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left + rect.Width, point.Y));
            }
            else if (this.m_ValuesAndColor.ContainsKey(key))
            {
                drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.m_ValuesAndColor[key]), this.m_LineThickness), point,
                    new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left + rect.Width, point.Y));
            }
        }

        private void drawOverLocus(string key, DrawingContext drawingContext, Point point)
        {
            // The end x, frame show-left plus rect.X, is where getScanlLeft places a time
            // difference of zero.
            Rect rect = GetShowRect();
            if (key == this.m_Key)
            {
                drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.m_LineColor), this.m_LineThickness), point,
                    new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.X, point.Y));
            }
            else if (this.m_ValuesAndColor.ContainsKey(key))
            {
                drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.m_ValuesAndColor[key]), this.m_LineThickness), point,
                    new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.X, point.Y));
            }
        }

        private void drawCoordinate(DrawingContext drawingContext, int index)
        {
            Rect rect = GetShowRect();

            double valWidth = this.EndValue - this.StartValue;
            // Pixels per value unit: tick index i sits i × IntervalValue × valLen above the bottom
            // edge. Example: height 200, range 100, interval 20 and index 2 give 80 px up.
            double valLen = rect.Height / valWidth;

            double top = this.m_CurrentParseGifFrame.m_dShowTop + rect.Top + rect.Height;
            // The number text comes from ToString under the current culture; the en-us culture
            // given to FormattedText only governs text layout.
            FormattedText ft = new FormattedText((StartValue + index * IntervalValue).ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), this.FontSize, new System.Windows.Media.SolidColorBrush(this.m_AxisColor));
            // The label is shifted left by its own width so it ends at the axis, then moved up by
            // half its height to center it on the tick; the tick runs 5 px right from the axis.
            var p1 = new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left + ft.Width * -1, top - valLen * IntervalValue * index);
            var p2 = new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left, top - valLen * IntervalValue * index);
            var p3 = p1;
            p3.X = p2.X + 5;
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.m_AxisColor), 1), p2, p3);
            p1.Y = p1.Y - ft.Height / 2;
            drawingContext.DrawText(ft, p1);
        }

        private void drawStartAndEndValue(DrawingContext drawingContext)
        {
            Rect rect = GetShowRect();

            // Draws the StartValue label at the bottom-left and the EndValue label with a 5 px
            // tick at the top-left, then the vertical axis along the left edge and the horizontal
            // axis along the bottom edge.
            FormattedText ft = new FormattedText(this.StartValue.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), this.FontSize, new System.Windows.Media.SolidColorBrush(this.m_AxisColor));
            Point p12 = new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left - ft.Width, this.m_CurrentParseGifFrame.m_dShowTop + rect.Top + rect.Height - ft.Height / 2);
            drawingContext.DrawText(ft, p12);

            Point p13 = new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left, this.m_CurrentParseGifFrame.m_dShowTop + rect.Top);
            ft = new FormattedText(this.EndValue.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-us"),
              System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), this.FontSize, new System.Windows.Media.SolidColorBrush(this.m_AxisColor));
            Point p23 = new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left + ft.Width * -1, this.m_CurrentParseGifFrame.m_dShowTop + rect.Top - ft.Height / 2);
            var tt = p23;
            tt.Y = this.m_CurrentParseGifFrame.m_dShowTop + rect.Top;
            tt.X = p13.X + 5;
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.m_AxisColor), 1), p13, tt);
            drawingContext.DrawText(ft, p23);

            Point p31 = new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left, this.m_CurrentParseGifFrame.m_dShowTop + rect.Top);
            Point p32 = new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left, this.m_CurrentParseGifFrame.m_dShowTop + rect.Top + rect.Height);
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.m_AxisColor), 1), p31, p32);

            //X
            Point p41 = new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left, this.m_CurrentParseGifFrame.m_dShowTop + rect.Top + rect.Height);
            Point p42 = new Point(this.m_CurrentParseGifFrame.m_dShowLeft + rect.Left + rect.Width, this.m_CurrentParseGifFrame.m_dShowTop + rect.Top + rect.Height);
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.m_AxisColor), 1), p41, p42);
        }


        public override void Refresh(int iRate)
        {
            // iRate is ignored, and every refresh does a full ReDraw.
            this.ReDraw();
        }

        public override void SetObject(string data)
        {
            if (data == null)
                return;
            if (m_PropertyNames != null)
            {
                switch (m_PropertyNames)
                {
                    default:
                        {
                            double t;
                            double.TryParse(data, out t);
                        } break;
                }
            }
        }
        /// <summary>
        /// 根据状态显示数据值
        /// </summary>
        /// <param name="key">Data key.</param>
        /// <param name="data">数据</param>
        public override void SetShowValue(string key, object data)
        {
            // Only the main Key and keys with a color in ValuesAndColor are accepted, and only
            // once PropertyNames is set. The value goes through ToString and double.TryParse under
            // the current culture, non-numeric text is dropped, and accepted values are stamped
            // with the current time.
            if (key == this.Key || m_ValuesAndColor.ContainsKey(key))
            {
                if (data == null)
                    return;
                if (m_PropertyNames != null)
                {
                    string text = data.ToString();
                    double va;
                    if (text != null)
                    {
                        if (double.TryParse(text, out va))
                        {
                            this.AddPointInfo(key, va);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 获取告诉级对应的值
        /// </summary>
        /// <returns>The point point info.</returns>
        /// <param name="point">Point.</param>
        private CurvePointInfo GetPointPointInfo(Point point)
        {
            // Returns the first point across all keys whose last stored ValuePoint lies strictly
            // within m_Doat pixels on both axes, or null when none matches.
            foreach (var infoKey in this.m_diclistPointInfo)
            {
                List<CurvePointInfo> CurvePoint = infoKey.Value;
                foreach (var item in CurvePoint)
                {
                    if (Math.Abs(point.X - item.ValuePoint.X) < this.m_Doat)
                    {
                        if (Math.Abs(point.Y - item.ValuePoint.Y) < this.m_Doat)
                            return item;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 感叹号的tooltips
        /// </summary>
        /// <param name="point">Point.</param>
        System.Windows.Controls.ToolTip m_Tooltip = new ToolTip();
        /// <summary>
        /// Reuses one ToolTip: a hit fills it with the value and time lines and opens it, and a
        /// miss closes it.
        /// </summary>
        public void ShowDoatToolTip(Point point)
        {
            var curSoure = GetPointPointInfo(point);
            if (curSoure != null)
            {
                StackPanel sp = new StackPanel();
                TextBlock textvalue = new TextBlock();
                textvalue.Text = "值:" + curSoure.ProduceValue;
                TextBlock textvalueTime = new TextBlock();
                textvalueTime.Text = "产生时间:" + curSoure.ProduceTime.ToString();
                sp.Children.Add(textvalue);
                sp.Children.Add(textvalueTime);
                m_Tooltip.IsOpen = true;
                m_Tooltip.Content = sp;
            }
            else
                m_Tooltip.IsOpen = false;
        }
        /// <summary>
        /// Layout, all through BitConverter in machine byte order: int mask, int TimeLength, four
        /// doubles (StartValue, EndValue, IntervalValue, line thickness), one bool byte, then the
        /// dot, line and axis colors as A R G B bytes. These are followed by an int length plus
        /// ASCII PropertyNames, the base cell's block and the versioned tail, and the whole is
        /// written to the caller's stream after an 8-byte length.
        /// </summary>
        public override void SaveData(object sender, MemoryStream stream)
        {
            MemoryStream tmpStreamExInfo = new MemoryStream();
            // The show-model code from the canvas manager is OR-ed with a fixed high flag bit;
            // LoadData skips these 4 bytes without reading them.
            int iMaskCode = ((int)this.m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType())) | 0x08000000;//预留8位值
            byte[] bMask = BitConverter.GetBytes(iMaskCode);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);
            //持续时间
            bMask = BitConverter.GetBytes(this.TimeLength);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);

            bMask = BitConverter.GetBytes(this.StartValue);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);

            bMask = BitConverter.GetBytes(this.EndValue);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);

            bMask = BitConverter.GetBytes(this.IntervalValue);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);

            bMask = BitConverter.GetBytes(this.m_LineThickness);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);
            bMask = BitConverter.GetBytes(this.IsDisplayCalibration);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);

            tmpStreamExInfo.WriteByte(this.m_DotColor.A);
            tmpStreamExInfo.WriteByte(this.m_DotColor.R);
            tmpStreamExInfo.WriteByte(this.m_DotColor.G);
            tmpStreamExInfo.WriteByte(this.m_DotColor.B);


            tmpStreamExInfo.WriteByte(this.m_LineColor.A);
            tmpStreamExInfo.WriteByte(this.m_LineColor.R);
            tmpStreamExInfo.WriteByte(this.m_LineColor.G);
            tmpStreamExInfo.WriteByte(this.m_LineColor.B);

            tmpStreamExInfo.WriteByte(this.m_AxisColor.A);
            tmpStreamExInfo.WriteByte(this.m_AxisColor.R);
            tmpStreamExInfo.WriteByte(this.m_AxisColor.G);
            tmpStreamExInfo.WriteByte(this.m_AxisColor.B);




            // A zero byte is appended and counted in the length. A null PropertyNames still yields
            // that single byte, and characters outside ASCII become '?'.
            byte[] bServInfo = System.Text.Encoding.ASCII.GetBytes(this.PropertyNames + "\0"); ;
            bMask = BitConverter.GetBytes(bServInfo.Length);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);
            tmpStreamExInfo.Write(bServInfo, 0, bServInfo.Length);



            // The base data is serialized into its own stream and copied in unchanged; LoadData
            // expects it to begin with an 8-byte length, the same framing this method applies to
            // its own output.
            MemoryStream partime = new MemoryStream();
            base.SaveData(sender, partime);

            tmpStreamExInfo.Write(partime.ToArray(), 0, (int)partime.Length);

            //这边是控件版本控制
            bMask = BitConverter.GetBytes(12);
            // Version 12 is written, which passes both the version 9 (FontSize) and version 11
            // (rectangle and extra colors) checks in LoadData.
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);
            bMask = BitConverter.GetBytes(this.FontSize);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);
            bMask = BitConverter.GetBytes(this.m_ShowScanlRect.Left);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);
            bMask = BitConverter.GetBytes(this.m_ShowScanlRect.Top);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);
            bMask = BitConverter.GetBytes(this.m_ShowScanlRect.Right);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);
            bMask = BitConverter.GetBytes(this.m_ShowScanlRect.Bottom);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);
            // Extra series follow as an int count, then for each entry an int length, the ASCII
            // key and four color bytes.
            int count2 = this.m_ValuesAndColor.Count;
            bMask = BitConverter.GetBytes(count2);
            tmpStreamExInfo.Write(bMask, 0, bMask.Length);
            foreach (var item in this.m_ValuesAndColor)
            {
                bServInfo = System.Text.Encoding.ASCII.GetBytes(item.Key);
                bMask = BitConverter.GetBytes(bServInfo.Length);
                tmpStreamExInfo.Write(bMask, 0, bMask.Length);
                tmpStreamExInfo.Write(bServInfo, 0, bServInfo.Length);
                // These color bytes are in R A G B order, unlike the A R G B order of the fixed
                // colors above; LoadData reads them back in the same R A G B order.
                tmpStreamExInfo.WriteByte(item.Value.R);
                tmpStreamExInfo.WriteByte(item.Value.A);
                tmpStreamExInfo.WriteByte(item.Value.G);
                tmpStreamExInfo.WriteByte(item.Value.B);
            }

            //下面三个为必须保存数据
            bMask = BitConverter.GetBytes(tmpStreamExInfo.Length);
            // tmpStreamExInfo.Length is a long, so this prefix is 8 bytes.
            stream.Write(bMask, 0, bMask.Length);
            stream.Write(tmpStreamExInfo.ToArray(), 0, (int)tmpStreamExInfo.Length);
        }
        public override IMouseAction Clone()
        {
            // Only the canvas is passed on, so the copy starts with default settings and no
            // points.
            return new MapCurveView(this.m_Canvas);
        }

        /*
 * 找到该点距离最近的预线上的点，包括预线的那一端的端点
 * 
 * */
        public override void MouseOnItem(Point point)
        {
            // Works like GetPointPointInfo but with a fixed, inclusive 2-pixel tolerance; the
            // first matching point goes to the canvas and the search stops.
            foreach (var infoKey in this.m_diclistPointInfo)
            {
                List<CurvePointInfo> CurvePoint = infoKey.Value;
                foreach (var item in CurvePoint)
                {
                    var tempPoint = item.ValuePoint;
                    if (Math.Abs(tempPoint.X - point.X) <= 2)
                        if (Math.Abs(item.ValuePoint.Y - point.Y) <= 2)
                        {
                            this.m_Canvas.ShowCurveViewValue(item);
                            return;
                        }
                }
            }
        }

        #region 拖动曲线向前查看时间
        Point? m_startPoint = null;
        public void StartMoveTimeAxis(Point mousePoint)
        {
            // Stores the press position, converted by MapItemPointManager into this item's
            // coordinates; MoveTimeAxis does nothing until this has been called.
            m_startPoint = MapItemPointManager.GetSingleObject().GetPointFromMapItem(mousePoint, this);
        }

        /// <summary>
        /// 修改DragDifference 重新绘制曲线
        /// </summary>
        /// <param name="mousePoint">Mouse point.</param>
        public void MoveTimeAxis(Point mousePoint)
        {
            if (m_startPoint != null)
            {
                Point now = MapItemPointManager.GetSingleObject().GetPointFromMapItem(mousePoint, this);
                // Pixel movement becomes a fraction of the curve width and then a time offset.
                // Example: width 300, TimeLength 60 and the pointer moved 30 px left give DValue
                // 30, fraction 0.1 and a change of −6. Moving back right adds to the value, but
                // the result is clamped at 0.
                double DValue = m_startPoint.Value.X - now.X;
                double dissValue = 0;
                if (DValue > 0)
                {
                    dissValue = DValue / GetShowRect().Width;
                }
                else if (DValue < 0)
                {
                    dissValue = DValue / GetShowRect().Width;
                }
                m_DragDifference = m_DragDifference + dissValue * TimeLength * -1;
                if (this.m_DragDifference > 0)
                {
                    this.m_DragDifference = 0;
                }
                // The start is advanced to the current position, so each move applies only the
                // distance since the previous one.
                m_startPoint = now;
            }
        }

        public void EndMoveTimeAxis()
        {
            this.m_startPoint = null;
            // Re-enables drawing and raises EventLoadHistoryPointValue for subscribers once the
            // drag has set the new DragDifference.
            m_Candraw = true;
            if (EventLoadHistoryPointValue != null)
                this.EventLoadHistoryPointValue(this);
        }

        #endregion

        public override bool LoadData(byte[] bytes, bool isVersion = false)
        {
            int pos = 0;
            // Skips the leading 4-byte mask written by SaveData.
            pos += 4;

            // TimeLength, StartValue, EndValue, IntervalValue and IsDisplayCalibration go through
            // their properties. Line thickness and the three colors are written straight to
            // fields, which leaves IsChange untouched for them.
            this.TimeLength = BitConverter.ToInt32(bytes, pos);
            pos += 4;
            this.StartValue = BitConverter.ToDouble(bytes, pos);
            pos += 8;
            this.EndValue = BitConverter.ToDouble(bytes, pos);
            pos += 8;
            this.IntervalValue = BitConverter.ToDouble(bytes, pos);
            pos += 8;
            this.m_LineThickness = BitConverter.ToDouble(bytes, pos);
            pos += 8;
            // BitConverter.ToBoolean reads one byte, matching the single byte SaveData wrote.
            this.IsDisplayCalibration = BitConverter.ToBoolean(bytes, pos);
            pos++;

            System.Windows.Media.Color tpcolor = new Color();
            tpcolor.A = bytes[pos];
            pos++;
            tpcolor.R = bytes[pos];
            pos++;
            tpcolor.G = bytes[pos];
            pos++;
            tpcolor.B = bytes[pos];
            pos++;
            this.m_DotColor = tpcolor;

            tpcolor.A = bytes[pos];
            pos++;
            tpcolor.R = bytes[pos];
            pos++;
            tpcolor.G = bytes[pos];
            pos++;
            tpcolor.B = bytes[pos];
            pos++;
            this.m_LineColor = tpcolor;


            tpcolor.A = bytes[pos];
            pos++;
            tpcolor.R = bytes[pos];
            pos++;
            tpcolor.G = bytes[pos];
            pos++;
            tpcolor.B = bytes[pos];
            pos++;
            this.m_AxisColor = tpcolor;
            // Variable lengths are range-checked and return false when out of range. Fixed-size
            // fields are read without checks, so a short buffer throws from BitConverter or the
            // array indexer instead.
            int servInfoLen = BitConverter.ToInt32(bytes, pos);
            pos += 4;
            if (servInfoLen < 0 || servInfoLen > bytes.Length - pos)
                return false;
            // The string keeps the zero byte SaveData appended, since the stored length counts it.
            this.PropertyNames = System.Text.Encoding.ASCII.GetString(bytes, pos, servInfoLen);



            pos += servInfoLen;
            // The base block is framed by an 8-byte length; its bytes are copied out and handed to
            // base.LoadData with the same isVersion flag.
            long pertimeLength = BitConverter.ToInt64(bytes, pos);
            if (pertimeLength < 0 || pertimeLength > (long)bytes.Length - (pos + 8))
                return false;
            byte[] perbytes = new byte[pertimeLength];
            pos += 8;
            Array.Copy(bytes, pos, perbytes, 0, perbytes.Length);
            base.LoadData(perbytes, isVersion);
            pos += perbytes.Length;
            // The tail is read only when isVersion is true; otherwise FontSize, the show rectangle
            // and the extra colors keep their current values.
            if (isVersion)
            {
                int version = BitConverter.ToInt32(bytes, pos);
                pos += 4;
                if (version >= 9)
                {
                    this.m_FontSize = BitConverter.ToInt32(bytes, pos);
                    pos += 4;
                }
                // Version 11 and later carry the show rectangle as Left, Top, Right, Bottom plus
                // the extra series colors; older versioned data resets the rectangle to zero
                // margins, which is the full cell.
                if (version >= 11)
                {
                    double ScanlRect1 = BitConverter.ToDouble(bytes, pos);
                    pos += 8;
                    double ScanlRect2 = BitConverter.ToDouble(bytes, pos);
                    pos += 8;
                    double ScanlRect3 = BitConverter.ToDouble(bytes, pos);
                    pos += 8;
                    double ScanlRect4 = BitConverter.ToDouble(bytes, pos);
                    pos += 8;
                    m_ShowScanlRect = new Thickness(ScanlRect1, ScanlRect2, ScanlRect3, ScanlRect4);
                    int Countitem = BitConverter.ToInt32(bytes, pos);
                    pos += 4;

                    for (int i = 0; i < Countitem; i++)
                    {
                        servInfoLen = BitConverter.ToInt32(bytes, pos);
                        pos += 4;
                        if (servInfoLen < 0 || servInfoLen > bytes.Length - pos)
                            return false;
                        string key = System.Text.Encoding.ASCII.GetString(bytes, pos, servInfoLen);
                        pos += servInfoLen;
                        System.Windows.Media.Color colorItem = new Color();
                        colorItem.R = bytes[pos];
                        pos++;
                        colorItem.A = bytes[pos];
                        pos++;
                        colorItem.G = bytes[pos];
                        pos++;
                        colorItem.B = bytes[pos];
                        pos++;
                        // Dictionary.Add throws ArgumentException on a key already present, so
                        // loading into a view that already holds that extra key fails here.
                        // Entries also bypass the ValuesAndColor setter and its main-key handling.
                        m_ValuesAndColor.Add(key, colorItem);
                    }
                }
                else
                {
                    m_ShowScanlRect = new Thickness(0, 0, 0, 0);
                }
            }
            return true;
        }

    }
}
