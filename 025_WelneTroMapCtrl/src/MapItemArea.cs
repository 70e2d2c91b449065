/*
 * Implements a user-drawn polygon area on a MapCanvas. The area's outline is rounded with
 * quadratic Bézier curves at its inner vertices, and at every vertex once it is closed. The same
 * class also serves as the canvas's mouse tool for drawing and editing such areas. Vertices live
 * in an observable point list whose changes trigger ReDraw, which rebuilds one PathFigure through
 * DrawPointToPath, ConnectLinePoints and, when closed, DrawCloseFigure. ReDraw then paints the
 * fill and outline and, in edit mode, dashed edges and circular vertex handles that
 * HitPointsGeometry later tests. The mouse handlers cooperate through shared MapCanvas state such
 * as SelectAreaPoint, DragAreaPoint, ChangeArea, ChangePointInfo and MoveoffsetPt: a move over a
 * handle selects it, a left press starts a drag, further moves apply the clamped position, and a
 * release clears the drag state.
 */
namespace WelneTro.MapCtrl
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using WelneTro;

    /// <summary>
    /// MapItemArea类是一个表示区域元素的类。
    /// </summary>
    public class MapItemArea : MapItem, IMouseAction
    {
        /// <summary>
        /// 区域是否闭合
        /// </summary>
        protected bool m_IsClosed = false;

        /// <summary>
        /// 点列表变量。区域的多个坐标点拼凑而成封闭的图元
        /// </summary>
        protected ObservableCollection<PointInfo> m_PointList;

        /// <summary>
        /// 路径几何变量。区域的填充显示
        /// </summary>
        protected PathGeometry m_AreaGeometry;

        /// <summary>
        /// 点几何变量。区域的多个坐标点用临时圆形坐标显示(编辑坐标时用到)
        /// </summary>
        protected ObservableCollection<EllipseGeometry> m_PointGeometry;

        /// <summary>
        /// 检查图元是否可改变的
        /// </summary>
        protected bool m_IsChangeItem;

        /// <summary>
        /// 判断是否绘制
        /// </summary>
        private bool m_CanDraw;

        /// <summary>
        /// 普通状态的刷子
        /// </summary>
        protected SolidColorBrush p = new SolidColorBrush(Color.FromArgb(40, 0, 0, 0));

        /// <summary>
        /// 选中状态的刷子
        /// </summary>
        protected SolidColorBrush q = new SolidColorBrush(Color.FromArgb(30, 250, 250, 0));

        /// <summary>
        ///  填充透明的颜色变量
        /// </summary>
        protected byte m_FillTransparency = 40;

        /// <summary>
        /// 线条颜色
        /// </summary>
        private SolidColorBrush m_LineBrush = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)); 
        /// <summary>
        /// Edit-mode flag behind IsCanEdit, false after construction; when true, ReDraw also paints
        /// dashed edges and vertex handles and rebuilds m_PointGeometry, the list HitPointsGeometry
        /// tests against.
        /// </summary>
        protected bool m_IsCanEdit;

        /// <summary>
        /// 初始化MapItemArea类的新实例
        /// </summary>
        /// <param name="Canvas">地图元素项存储的画布</param>
        public MapItemArea(MapCanvas canvas) : base(canvas)
        {
            // 集合变更后调用表示图元属性是否能编辑
            this.m_IsCanEdit = false;

            // 路径几何变量为空时赋值
            this.m_AreaGeometry = new PathGeometry();

            // 更新路径几何中的图形坐标
            this.m_AreaGeometry.Figures.Add(new PathFigure());

            // 点几何变量为空时赋值
            this.m_PointGeometry = new ObservableCollection<EllipseGeometry>();

            // 点列表变量为空时赋值
            this.m_PointList = new ObservableCollection<PointInfo>();

            // 点列表变量变化时重绘
            this.m_PointList.CollectionChanged += Points_Changed;
        }
        #region "颜色属性"
        /// <summary>
        /// 线条颜色的属性
        /// </summary>
        public SolidColorBrush LineBrush
        {
            get { return this.m_LineBrush; }
            // The setter always redraws, even when given the same brush; the brush strokes the
            // 1-unit outline pen in every ReDraw.
            set
            {
                this.m_LineBrush = value;
                this.ReDraw();
            }
        }
        #endregion 

        /// <summary>
        /// Gets or sets a value indicating whether [is main select].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is main select]; otherwise, <c>false</c>.
        /// </value>
        public override bool IsMainSelect
        {
            get { return this.m_bmainSelect; }
            set
            {
                // Comparing first skips a redraw when the state is unchanged; ReDraw fills with q
                // while this flag is set and with p otherwise.
                if (this.m_bmainSelect != value)
                {
                    this.m_bmainSelect = value;
                    this.ReDraw();
                }
            }
        }

        #region "属性"
        /// <summary>
        /// Gets or sets a value indicating whether this instance is can edit.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is can edit; otherwise, <c>false</c>.
        /// </value>
        public override bool IsCanEdit
        {
            get { return this.m_IsCanEdit; }
            set
            {
                // Only a real change redraws; once edit mode is off, ReDraw stops refreshing
                // m_PointGeometry, so handle geometries from the last edit-mode redraw remain for
                // HitPointsGeometry.
                if (this.m_IsCanEdit != value)
                {
                    this.m_IsCanEdit = value;
                    this.ReDraw();
                }
            }
        }

        /// <summary>
        /// 区域普通填充颜色的属性
        /// </summary>
        public SolidColorBrush Fill
        {
            get { return this.p; }
            set
            {
                // Only the RGB of the supplied brush is kept: alpha is forced to
                // m_FillTransparency and a new brush replaces p. Example: an opaque red with the
                // default 40 becomes ARGB (40, 255, 0, 0). A null value throws at value.Color.
                Color color = value.Color;
                color.A = m_FillTransparency;
                this.p = new SolidColorBrush(color);
                this.ReDraw();
            }
        }

        /// <summary>
        /// 区域选中填充颜色的属性
        /// </summary>
        public SolidColorBrush SelectFill
        {
            get { return this.q; }
            set
            {
                // Same rule as Fill, applied to the selected-state brush q.
                Color color = value.Color;
                color.A = m_FillTransparency;
                this.q = new SolidColorBrush(color);
                this.ReDraw();
            }
        }
        #endregion

        #region "填充透明度 修改 2014.04.29"
        /// <summary>
        /// Stores the alpha and writes it into the existing p and q brushes. Each Color struct is
        /// copied, its A changed and the copy assigned back, because Color is a value type returned
        /// by the property; Fill and SelectFill later reuse the stored value.
        /// </summary>
        public byte FillTransparency
        {
            get { return this.m_FillTransparency; }
            set
            {
                this.m_FillTransparency = value;
                Color color = p.Color;
                color.A = value;
                p.Color = color;

                color = q.Color;
                color.A = value;
                q.Color = color;
                ReDraw();
            }
        }
        #endregion

        #region "Width、Height属性 获得坐标点列表中最大坐标点和最小坐标点的差值 修改"
        /// <summary>
        /// 用于获取坐标点列表中最左边和最右边的差值
        /// </summary>
        public override double Width
        {
            get
            {
                // NaN means no vertex has been seen yet, so the first vertex seeds both the
                // minimum and maximum X. Example: X values 10, 40 and 25 give 40 - 10 = 30. An
                // empty list leaves both NaN and returns NaN; a single vertex returns 0.
                double a = Double.NaN; //用于存储类中x的最小值
                double b = Double.NaN; //用于存储类中x的最大值
                foreach (var p in m_PointList)
                {
                    if (double.IsNaN(a) && double.IsNaN(b))  //判断是否为NaN（不是数字）
                    {
                        a = p.Coordinate.X;
                        b = p.Coordinate.X;
                    }
                    if (p.Coordinate.X < a)
                    {
                        a = p.Coordinate.X;
                    }
                    if (p.Coordinate.X > b)
                    {
                        b = p.Coordinate.X;
                    }
                }
                return b - a;
            }
        }

        /// <summary>
        /// 用于获取坐标点列表中最高和最低的差值
        /// </summary>
        public override double Height
        {
            get
            {
                // Same scan as Width on Y. Example: Y values 5 and 20 give 15; an empty list
                // returns NaN.
                double a = Double.NaN; //用于存储类中y的最小值
                double b = Double.NaN; //用于存储类中y的最大值
                foreach (var p in m_PointList)
                {
                    if (double.IsNaN(a) && double.IsNaN(b))
                    {
                        a = p.Coordinate.Y;
                        b = p.Coordinate.Y;
                    }
                    if (p.Coordinate.Y < a)
                    {
                        a = p.Coordinate.Y;
                    }
                    if (p.Coordinate.Y > b)
                    {
                        b = p.Coordinate.Y;
                    }
                }
                return b - a;
            }
        }

        /// <summary>
        /// 用于获取坐标点列表中坐标的最左边和最大边的左上角点
        /// </summary>
        /// <returns></returns>
        public override Point GetPoint()
        {
            // Both tests keep the lower value, so b ends as the smallest Y. The result is the
            // bounding box's top-left corner in WPF coordinates, where Y grows downward. Example:
            // vertices (10, 50) and (30, 20) give (10, 20). An empty list returns (NaN, NaN).
            double a = Double.NaN; //用于存储类中x的最小值
            double b = Double.NaN; //用于存储类中y的最大值
            foreach (var p in m_PointList)
            {
                if (double.IsNaN(a) && double.IsNaN(b))  //判断是否为NaN（不是数字）
                {
                    a = p.Coordinate.X;
                    b = p.Coordinate.Y;
                }
                if (p.Coordinate.X < a)
                {
                    a = p.Coordinate.X;
                }
                if (p.Coordinate.Y < b)
                {
                    b = p.Coordinate.Y;
                }
            }
            return new Point(a, b);
        }
        #endregion "Width、Height属性 获得坐标点列表中最大坐标点和最小坐标点的差值 修改"

        #region "区域编辑处理的属性"
        /// <summary>
        /// 是否是可改变图元的属性
        /// </summary>
        public bool IsChangeItem
        {   
            set
            {
                // 条件成立时执行重绘函数(用于图元改变时的选中状态显示)
                m_IsChangeItem = value;
                // The setter redraws on every assignment; while the flag is true, ReDraw paints a
                // second translucent fill over the area, with the same ARGB as q's initial value.
                this.ReDraw();
            }
            get
            {
                return m_IsChangeItem;
            }
        }

        /// <summary>
        /// 点列表属性
        /// </summary>
        public ObservableCollection<PointInfo> Points
        {
            get 
            { 
                // 返回值为点列表属性对象
                return this.m_PointList; 
            }
            // Replacing the collection redraws once from the new list.
            set
            {
                // 将值赋给点列表属性对象
                this.m_PointList = value;
                // 调用重绘函数
                this.ReDraw();
            }
        }

        /// <summary>
        /// 闭合属性
        /// </summary>
        public bool IsClosed
        {
            get 
            { 
                // 返回值为闭合属性对象
                return this.m_IsClosed; 
            }
            // The setter is ignored while the list holds two or fewer vertices, so closing needs
            // at least three. Example: with two vertices, IsClosed = true leaves the flag false.
            // Setting false on an area with three or more vertices reopens it and redraws.
            set
            {
                // 判断点列表的元素大于2个时(即区域存在)
                if (this.m_PointList.Count > 2)
                {
                    // 将值传给闭合属性对象
                    this.m_IsClosed = value;
                    // 调用重绘函数
                    this.ReDraw();
                }
                // 不大于两个时(无效的执行重绘)
            }
        }

        /// <summary>
        /// 移动画布函数
        /// </summary>
        /// <param name="vector">接收当前坐标点的值</param>
        public virtual void MoveCanves(Vector vector)
        {
            // Shifted copies are built first from ReplacePoint with the vector's X and Y, so every
            // new vertex is computed before the list is emptied. Each Clear and each Add raises
            // CollectionChanged, so moving n vertices runs ReDraw n + 1 times. IsChange is set
            // both before and after the refill.
            this.IsChange = true;
            // 首先创建可观察集合类型的pointItems变量
            ObservableCollection<PointInfo> pointItems = new ObservableCollection<PointInfo>();
            // for条件下判断当前坐标点x的大小为
            for (int i = 0; i < Points.Count; i++)
            {
                // 替换当前坐标点对象传给pointItem(替换目标x,y)
                PointInfo pointItem = Points[i].ReplacePoint(vector.X, vector.Y);
                // 将得到的点对象添加的pointItems集合中
                pointItems.Add(pointItem);
            }
            // 将点集合清空并重新绘制
            Points.Clear();
            foreach (PointInfo item in pointItems)
            {
                Points.Add(item);
            }
            this.IsChange = true;
        }

        /// <summary>
        /// 区域点依次绘制的函数.
        /// </summary>
        /// <param name="pt">The pt.</param>
        /// <returns></returns>
        public int HitPointsGeometry(Point pt)
        {
            // Returns the index of the first handle ellipse containing pt, or -1. ReDraw builds
            // handles only in edit mode, one per vertex in list order, so the index maps into
            // Points. Outside edit mode the list keeps whatever the last edit-mode redraw left,
            // possibly nothing. Handle radius is 4, or 6 for a selected or dragged vertex.
            int len = m_PointGeometry.Count;
            for (int i = 0; i < len; i++)
            {
                if (m_PointGeometry[i].FillContains(pt))
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion "区域编辑处理的属性"
        #region "重绘函数 修改 2014-02-25"
        /// <summary>
        /// Rebuilds the whole picture from current state. It clears the single PathFigure, feeds
        /// each vertex with up to two predecessors to DrawPointToPath, closes the figure when
        /// IsClosed, then paints the fill and outline, the change highlight, edit-mode edges and
        /// handles, and DrawUnboundItem's content. Setters and every point-list change call it.
        /// </summary>
        public override void ReDraw()
        {
            // 如果几何变量为空 返回
            if (this.m_AreaGeometry == null)
            {
                // The path is created only in the constructor body, so this guard covers any
                // redraw requested before that point.
                return;
            }

            // 调用索引0的区域几何变量
            PathFigure pathFigure = this.m_AreaGeometry.Figures[0];
            // 清除线段
            pathFigure.Segments.Clear();

            // 点列表变量赋值n
            int n = m_PointList.Count;

            // For each点，绘制线
            for (int i = 0; i < n; i++)
            {
                // The switch passes as many predecessors as exist. Vertex 0 gets none and only
                // sets the start point; vertex 1 gets one and adds a straight line. From vertex 2
                // on, the previous two are passed so the corner at vertex i - 1 can be rounded.
                // Example: for A, B, C the path starts at A and gets a line to B; that line is
                // then shortened and followed by a curve around B and a line to C.
                switch (i)
                {
                case 0:
                    DrawPointToPath(this.m_PointList[i], null, null);
                    break;
                case 1:
                    DrawPointToPath(this.m_PointList[i], this.m_PointList[i - 1], null);
                    break;
                default:
                    DrawPointToPath(this.m_PointList[i], this.m_PointList[i - 1], this.m_PointList[i - 2]);
                    break;
                }
            }

            // 闭合变量存在时
            if (IsClosed)
            {
                // 调用闭合路径的函数
                this.DrawCloseFigure(pathFigure);
            }

            // 点经过的变量
            LinearGradientBrush NormalPointBrusk = new LinearGradientBrush();
            // Builds the dashed pen for edit mode. A linear gradient with the same stop colour at
            // both ends and another in the middle is rotated 90 degrees about its centre and
            // stroked 2 wide. Dash and gap are 4 each in units of pen thickness, so each is 8
            // units long.
            NormalPointBrusk.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF875D00"), 0.5));
            NormalPointBrusk.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF333333"), 0.0));
            NormalPointBrusk.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF333333"), 1.0));
            TransformGroup tfg = new TransformGroup();
            tfg.Children.Add(new RotateTransform(90, 0.5, 0.5));
            NormalPointBrusk.RelativeTransform = tfg;
            Pen NormalPointLinePen = new Pen(NormalPointBrusk, 2);
            DashStyle NormalPointLineDashStyle = new DashStyle();
            NormalPointLineDashStyle.Dashes.Add(4);
            NormalPointLineDashStyle.Dashes.Add(4);

            NormalPointLinePen.DashStyle = NormalPointLineDashStyle; 

            // All painting for this item goes through this one drawing context, which is closed at
            // the end of the block.
            using (DrawingContext drawBroup = this.RenderOpen())  // 绘制流修改为DrawingContext
            {
                // 主选中变量为是时
                if (m_bmainSelect)
                {
                    // 如果当前区域被选中 则填充选中颜色
                    drawBroup.DrawGeometry(q, new Pen(m_LineBrush, 1.0), this.m_AreaGeometry);
                }
                else
                {
                    // 当前区域等于否则就填充默认颜色
                    drawBroup.DrawGeometry(p, new Pen(m_LineBrush, 1.0), m_AreaGeometry);
                }

                // When the change flag is set, this second translucent layer is drawn over the
                // normal or selected fill, so both show together.
                if (m_IsChangeItem)
                {
                    drawBroup.DrawGeometry(new SolidColorBrush(Color.FromArgb(30, 250, 250, 0)), new Pen(m_LineBrush, 1.0), m_AreaGeometry);
                }

                // 判断是否编辑从第二个点开始编辑绘制线
                if (IsCanEdit)
                {
                    // Edit mode strokes each edge between consecutive vertices as a straight
                    // dashed line, separate from the rounded path, so the raw polygon stays
                    // visible. j starts at 1 because each line joins j - 1 to j.
                    for (int j = 1; j < n; j++)
                    {
                        drawBroup.DrawLine(NormalPointLinePen, this.m_PointList[j - 1].Coordinate, this.m_PointList[j].Coordinate);
                    }

                    // 判断是否闭合且点数大于2
                    if (this.IsClosed && n > 2)
                    {
                        // The closing edge from the last vertex back to the first is drawn only
                        // for a closed area with more than two vertices.
                        drawBroup.DrawLine(NormalPointLinePen, this.m_PointList[n - 1].Coordinate, this.m_PointList[0].Coordinate);
                    }

                    if (this.m_PointGeometry != null)
                    {
                        // Clearing and refilling the handles keeps them index-aligned with
                        // m_PointList, which HitPointsGeometry and the mouse handlers rely on.
                        this.m_PointGeometry.Clear();

                        // 选中状态添加坐标点
                        for (int k = 0; k < n; k++)
                        {
                            EllipseGeometry selectpoint = new EllipseGeometry();
                            selectpoint.Center = this.m_PointList[k].Coordinate;
                            // A hovered (IsSelect) or dragged vertex gets radius 6 instead of 4,
                            // which also enlarges its hit area.
                            if (this.m_PointList[k].IsSelect || this.m_PointList[k].IsDrag)
                            {
                                selectpoint.RadiusX = selectpoint.RadiusY = 6;
                            }
                            else
                            {
                                selectpoint.RadiusX = selectpoint.RadiusY = 4;
                            }
                            this.m_PointGeometry.Add(selectpoint);
                        }

                        // 选中后点的颜色选中
                        RadialGradientBrush NormalPointRadialBrush = new RadialGradientBrush();
                        NormalPointRadialBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFDADADA"), 0.0));
                        NormalPointRadialBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF767676"), 1.0));

                        // 画坐标点列表中点到画布上(画选中和初始状态点)
                        for (int l = 0; l < n; l++)
                        {
                            // Each handle uses the radial gradient with a transparent outline, so
                            // only its fill shows.
                            drawBroup.DrawGeometry(NormalPointRadialBrush, new Pen(Brushes.Transparent, 1.0), this.m_PointGeometry[l]);
                        }
                    }
                }

                // Content from DrawUnboundItem is drawn last, on top of the area and its handles.
                this.DrawUnboundItem(drawBroup);

                //闭合流
                drawBroup.Close();
            }
        }
        #endregion 
        /// <summary>
        /// 返回此对象
        /// </summary>
        public override Visual GetShowObject()
        {
            // The area itself is the object put on the canvas, as OnMouseDown does when the first
            // vertex is added.
            return this;
        }

        #region "闭合区域 修改 2014.06.18"
        /// <summary>
        /// Rounds the two corners that closing creates. ConnectLinePoints first treats the
        /// last-but-one, last and first vertices as a corner at the last vertex, leaving a line to
        /// the first. That line is cut short at p1, a curve controlled by the first vertex runs to
        /// p2 on the first edge, and the figure's start moves to p2 so the outline begins and ends
        /// there.
        /// </summary>
        protected void DrawCloseFigure(PathFigure pathFigure)
        {
            // With fewer than three vertices the figure stays open; Points[Count - 2] and
            // Points[1] need at least that many.
            if (Points.Count < 3)
            {
                return;
            }
            var firstItem = Points[0];
            var firstItem1 = Points[1];
            var lastItem = Points[Points.Count - 1];
            var lastItem1 = Points[Points.Count - 2];

            ConnectLinePoints(pathFigure, lastItem1.Coordinate, lastItem.Coordinate, firstItem.Coordinate, lastItem.Radian);
            // Both points use the first vertex's Radian. With the usual 90, p1 is the midpoint of
            // the last-to-first edge and p2 the midpoint of the first-to-second edge.
            Point p1 = GetPointAtDistancePercent(lastItem.Coordinate, firstItem.Coordinate, firstItem.Radian, false);
            Point p2 = GetPointAtDistancePercent(firstItem.Coordinate, firstItem1.Coordinate, firstItem.Radian, true);
            // The last segment is the LineSegment that ConnectLinePoints just appended, so the
            // cast holds; its end moves from the first vertex to p1.
            var count = pathFigure.Segments.Count - 1;
            ((LineSegment)pathFigure.Segments[count]).Point = p1;
            var bezierSegment = new QuadraticBezierSegment
            {
                Point1 = firstItem.Coordinate,
                Point2 = p2,
            };
            pathFigure.Segments.Add(bezierSegment);
            pathFigure.StartPoint = p2;
        }
        #endregion "闭合区域 修改 2014.06.18"

        #region "重绘 添加 新建坐标点重绘操作（类似Aspen） 修改 2014.06.13"
        /// <summary>
        /// Every add, remove, replace or clear on the point list redraws, which is how clicks and
        /// loading update the picture.
        /// </summary>
        protected void Points_Changed(object sender, EventArgs e)
        {
            ReDraw();
        }
        #endregion "重绘 添加 新建坐标点重绘操作（类似Aspen） 修改 2014.06.13"

        #region "画点到路径中 添加 点新建操作 修改 2017.11.02"
        /// <summary>
        /// Appends one vertex to the figure as ReDraw walks the list. It relies on ReDraw clearing
        /// the segments first and calling it in list order, because a third or later vertex
        /// rewrites the segment the previous call appended.
        /// </summary>
        internal void DrawPointToPath(PointInfo currentPointInfo, PointInfo prevPointInfo, PointInfo prevPrevPointInfo)
        {
            // 判断如果点列表集合的点为0则返回
            if (Points.Count == 0)
            {
                // An empty list adds nothing to the figure.
                return;
            }
            // 调用索引0的路径区域几何变量
            PathFigure pathFigure = this.m_AreaGeometry.Figures[0];

            // 判断如果上一个点左边为空
            if (prevPointInfo == null)
            {
                // 闭合属性对象的起始坐标为当前点列表集合的当前点坐标
                pathFigure.StartPoint = currentPointInfo.Coordinate;
                // 返回
                return;
            }

            // 判断如果上上个点为空
            if (prevPrevPointInfo == null)
            {
                // 创建线段对象赋值其点为当前坐标点的名称
                var lineSetment = new LineSegment
                {
                    Point = currentPointInfo.Coordinate
                };
                // 将线段添加到该区域几何变量的集合中
                pathFigure.Segments.Add(lineSetment);
                // 返回
                return;
            }
            // 以上判断都不满足则直接执行链接坐标点区域重绘
            ConnectLinePoints(pathFigure, prevPrevPointInfo.Coordinate, prevPointInfo.Coordinate, currentPointInfo.Coordinate, prevPointInfo.Radian);

        }
        #endregion "画点到路径中 添加 点新建操作 修改 2017.11.02"

        #region "闭合于非闭合坐标点连线的方法 修改 2017.11.02"
        /// <summary>
        ///  连接线条坐标点
        /// </summary>
        /// <param name="pathFigure"></param>
        /// <param name="p1">上上一个点</param>
        /// <param name="p2">上一个点</param>
        /// <param name="p3">当前点</param>
        /// <param name="roundness"> 创建遮罩的</param>
        /// <returns></returns>
        private static void ConnectLinePoints(PathFigure pathFigure, Point p1, Point p2, Point p3, double roundness)
        {
            // h1 lies on p1→p2 at (180 - roundness) / 180 of the way, and h2 on p2→p3 at roundness
            // / 180, the fractions GetPointAtDistancePercent computes. Example: roundness 90,
            // which OnMouseDown gives new vertices, with p1 (0,0), p2 (10,0) and p3 (10,10) gives
            // h1 (5,0) and h2 (10,5). Roundness 0 puts both at p2, a sharp corner.
            Point h1 = GetPointAtDistancePercent(p1, p2, roundness, false);
            Point h2 = GetPointAtDistancePercent(p2, p3, roundness, true);
            // The figure's last segment must be a LineSegment. That holds because the second
            // vertex adds one and each call here ends by appending one; its end moves from p2 back
            // to h1.
            var count = pathFigure.Segments.Count - 1;
            ((LineSegment)pathFigure.Segments[count]).Point = h1;
            // The curve bends toward p2 as its control point and ends at h2, replacing the sharp
            // corner.
            var bezierSegment = new QuadraticBezierSegment
            {
                // 设置二次贝塞尔曲线段的控制点
                Point1 = p2,
                // 第二个控制点
                Point2 = h2,
            };
            // 添加贝塞尔曲线段最终点
            pathFigure.Segments.Add(bezierSegment);

            // A straight line to p3 is appended, so the next vertex or DrawCloseFigure has a
            // LineSegment to shorten.
            var last = new LineSegment
            {
                // 线条最终点
                Point = p3,
            };
            pathFigure.Segments.Add(last);
        }
        #endregion "闭合于非闭合坐标点连线的方法 修改 2017.11.02"

        #region "获得指定百分比之间点的方法
        /// <summary>
        /// P1,p2之间指定百分比 部分的点
        /// </summary>
        /// <param name="p1">p1.</param>
        /// <param name="p2">p2.</param>
        /// <param name="distancePercent">Percentage在p1-p2.</param>
        /// <param name="firstPoint">True for the section of p1-p2 that is close to p1.</param>
        /// <returns>The point at the given percentage.</returns>
        private static Point GetPointAtDistancePercent(Point p1, Point p2, double distancePercent, bool firstPoint)
        {
            // 距离百分比 参数为true执行(distancePercent/180) 参数为flase执行((180-distancePercent)/180)目地控制起点偏移量
            double distPercent = firstPoint ? distancePercent / 180 : (180 - distancePercent) / 180;
            // 返回p1参数点的偏移量
            return new Point(p1.X + distPercent * (p2.X - p1.X), p1.Y + distPercent * (p2.Y - p1.Y));
        }

        /// <summary>
        /// 获得两点之间指定距离长度的点
        /// </summary>
        /// <param name="p1">p1.</param>
        /// <param name="p2">p2.</param>
        /// <param name="distance">Distance from p1.</param>
        /// <param name="firstPoint">True for the section of p1-p2 that is close to p1.</param>
        /// <returns>The point at the given distance.</returns>
        private static Point GetPointAtDistance(Point p1, Point p2, double distance, bool firstPoint)
        {
            // 求出p1，p2间的距离
            double n = Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2));
            // 如果给定距离大于p1，p2间的距离
            if (distance > n / 2)
            {
                // 给定距离为p1，p2间的距离的1/2
                distance = n / 2;
            }
            // 如果是贴近p1后贴近p2先获得n除以distance如果不是就执行(n - distance) / n
            double f = firstPoint ? distance / n : (n - distance) / n;
            // The distance is capped at half the segment length, so points from both ends never
            // cross. Example: p1 (0,0), p2 (10,0) and distance 3 give (3,0) when firstPoint is
            // true and (7,0) when it is false. A distance of 8 is capped to 5 and gives (5,0).
            // Coincident points make n zero, and f becomes NaN.
            return new Point(p1.X + f * (p2.X - p1.X), p1.Y + f * (p2.Y - p1.Y));
        }
        #endregion
        #region "区域绘制处理"
        /// <summary>
        /// 是否能绘制的函数
        /// </summary>
        /// <param name="isCanDraw"></param>
        public override void CanDraw(bool isCanDraw)
        {
            // Only records the flag in m_CanDraw.
            this.m_CanDraw = isCanDraw;
        }


        #endregion 

        #region "IMouseAction的函数"
        /// <summary>
        /// 重载鼠标按下事件.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Subscribers of OnMouseButtonDown run before any of the tool's own handling; the
            // sender is then treated as the MapCanvas for everything below.
            if (OnMouseButtonDown!=null)
            {
                OnMouseButtonDown(sender, e);
            }
            //鼠标移动图元 2014.12.30
            // 将画布对象赋与事件发送者对象
            this.m_Canvas = (MapCanvas)sender;
            // 创建地图移动图元对象
            MapMoveItem item = new MapMoveItem(this.m_Canvas);
            // 执行地图移动图元函数并传递本身与鼠标相关参数
            item.OnMouseDown(sender, e);
            // The drawing branch runs only when no area is being resized, no edit point is held
            // and nothing is being moved. In it, a right press sets IsClosed, which is ignored
            // below three vertices. Once closed, the press is marked handled, the canvas gets a
            // fresh MapItemArea as its mouse tool, and drawOver receives this area. A left press
            // either grabs a hovered vertex or, while the area is open, adds the clicked point.
            if (this.m_Canvas.ChangeArea == null && this.m_Canvas.ChangePointInfo == null
             && this.m_Canvas.MoveItem == null)
            {
                // 背景图片为空返回(处理不加载背景不绘制图元)
                if (this.m_Canvas.BackImage == null)
                {
                    // Without a background image nothing is drawn, and edit mode is not switched
                    // on.
                    return;
                }
                // 赋值区域窗口状态为编辑状态
                IsCanEdit = true;
                // 判断如果是画布区域模式并且右单击
                if (e.ChangedButton == MouseButton.Right && e.ButtonState == MouseButtonState.Pressed)
                {
                    // 赋值完成点列表状态
                    IsClosed = true;
                    // 判断如果点列表状态为完成状态时
                    if (IsClosed)
                    {
                        // 事件为处理状态
                        e.Handled = true;
                        // 画布鼠标动作状态为赋值新的地图元素项
                        this.m_Canvas.MouseAction = new MapItemArea(this.m_Canvas);
                        // 画布重绘地图元素项
                        //将重绘该函数中，即可体现大图形元素的缩小
                        this.m_Canvas.drawOver(this);
                    }
                }
                // 判断如果单击左键
                if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
                {
                    // (因为画图时一直执行会造成点越画越多)添加点前判断IsClosed属性值为False
                    Point vPoint = e.GetPosition(this.m_Canvas);
                    //拖动区域中顶点改变区域形状
                    if (this.m_Canvas.SelectAreaPoint != null)
                    {
                        // OnMouseMove records a hovered handle in SelectAreaPoint. This hit test
                        // finds which area under the cursor owns it and stores that vertex as
                        // DragAreaPoint, which OnMouseMove moves while the button is held.
                        // HitResultList is shared canvas state, so it is cleared before and after.
                        this.m_Canvas.HitResultList.Clear();
                        VisualTreeHelper.HitTest(m_Canvas,
                                                 new HitTestFilterCallback(m_Canvas.HitTestFilterNoAreaItem),
                                                 new HitTestResultCallback(m_Canvas.GetHitTestResultList),
                                                 new PointHitTestParameters(vPoint));
                        if (m_Canvas.HitResultList.Count > 0)
                        {
                            for (int i = 0; i < this.m_Canvas.HitResultList.Count; i++)
                            {
                                MapItemArea area = this.m_Canvas.HitResultList[i] as MapItemArea;
                                if (area != null)
                                {
                                    int index = area.HitPointsGeometry(vPoint);
                                    if (index != -1)
                                    {
                                        this.m_Canvas.DragAreaPoint = area.Points[index];
                                        break;
                                    }
                                }
                            }
                        }
                        this.m_Canvas.HitResultList.Clear();
                    }
                    else if (!IsClosed)
                    {
                        // 如果点列表中点没有加入集合则执行重绘
                        if (Points.Count == 0)
                        {
                            // The first vertex also puts this area on the canvas; until then it is
                            // only the active tool.
                            this.m_Canvas.Children.Add(GetShowObject());
                        }
                        // IndexID is reset to 0 and IsChange set before the vertex is added. The
                        // Add then redraws through CollectionChanged, and roundness 90 makes the
                        // curves meet at edge midpoints.
                        IndexID = 0;
                        IsChange = true;
                        // 添加一个点到PointList中
                        Points.Add(new PointInfo(this, vPoint, 90));
                    }
                }
            }
            //实现区域、圆区域、矩形的三种图元 对自身编辑功能
            else if ((this.m_Canvas.ChangeArea != null && this.m_Canvas.ChangePointInfo != null
               && this.m_Canvas.MoveItem == null))
            {
                // Records the press position as the baseline from which OnMouseMove measures each
                // step of the held edit point.
                m_Canvas.MoveoffsetPt = e.GetPosition(m_Canvas);
            }
            // Finally the press goes to the OnMouseButtonDown subscribers of the canvas's
            // MoveItem, when that item is a MapItemArea that has any.
            if (m_Canvas.MoveItem != null && m_Canvas.MoveItem is MapItemArea
                && ((MapItemArea)m_Canvas.MoveItem).OnMouseButtonDown != null)
            {
                ((MapItemArea)m_Canvas.MoveItem).OnMouseButtonDown(m_Canvas.MoveItem, e);
            }
        }

        /// <summary>
        /// 重载鼠标移动事件.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Subscribers run first; then the sender becomes m_Canvas and a new MapMoveItem gets
            // the same move.
            if (OnMouseButtonMove != null)
            {
                OnMouseButtonMove(sender, e);
            }
            this.m_Canvas = (MapCanvas)sender;
            MapMoveItem item = new MapMoveItem(this.m_Canvas);
            item.OnMouseMove(sender, e);
            Point vPoint = e.GetPosition(this.m_Canvas);
            PointInfo point = null;
            //改变区域操作 实现区域编辑功能
            //区域编辑处理。

            //不是拖拽顶点
            if (m_Canvas.DragAreaPoint == null)
            {
                //命中当前点位置的顶点
                m_Canvas.HitResultList.Clear();
                // Hover detection runs only while no vertex is being dragged; it finds the first
                // area under the cursor with a handle at the cursor.
                VisualTreeHelper.HitTest(m_Canvas,
                                            new HitTestFilterCallback(m_Canvas.HitTestFilterNoAreaItem),
                                            new HitTestResultCallback(m_Canvas.GetHitTestResultList),
                                            new PointHitTestParameters(vPoint));
                if (m_Canvas.HitResultList.Count > 0)
                {
                    for (int i = 0; i < this.m_Canvas.HitResultList.Count; i++)
                    {
                        MapItemArea area = this.m_Canvas.HitResultList[i] as MapItemArea;
                        if (area != null)
                        {
                            int index = area.HitPointsGeometry(vPoint);
                            if (index != -1)
                            {
                                //先将命中的点置为未选中
                                area.Points[index].IsSelect = false;
                                point = area.Points[index];
                                // Only rectangle and ellipse areas become ChangeArea. For other
                                // areas the hovered vertex is just selected, and a later press
                                // drags it through DragAreaPoint.
                                if (!(area is MapRectangle || area is MapEllipse))
                                {
                                    break;
                                }
                                this.m_Canvas.ChangeArea = area;
                                break;
                            }
                            // An area under the cursor with no handle hit has all its vertices
                            // deselected.
                            foreach (PointInfo pointInfo in area.Points)
                            {
                                pointInfo.IsSelect = false;
                            }
                        }
                    }
                }
                else if (e.LeftButton != MouseButtonState.Pressed)
                {
                    // With nothing under the cursor and the left button up, any pending resize
                    // target is dropped; while the button is held it is kept, so a resize
                    // continues off the shape.
                    this.m_Canvas.ChangeArea = null;
                }
                m_Canvas.HitResultList.Clear();

                // The hovered vertex becomes the canvas-wide SelectAreaPoint, which OnMouseDown
                // uses to start a drag; moving off all handles deselects the previous one and
                // clears it.
                if (point != null)
                {
                    if (point != null)
                    {
                        point.IsSelect = true;
                    }
                    //进行选中处理
                    this.m_Canvas.SelectAreaPoint = point;
                }
                else if (point == null && this.m_Canvas.SelectAreaPoint != null)
                {
                    //取消选中
                    this.m_Canvas.SelectAreaPoint.IsSelect = false;
                    this.m_Canvas.SelectAreaPoint = point;
                }
            }
            //拖拽顶点
            else if (m_Canvas.DragAreaPoint != null && e.LeftButton == MouseButtonState.Pressed)
            {
                // Clamps the cursor to the canvas bounds before moving the vertex. Example: with
                // Bounds 800 wide, x = -5 becomes 0 and x = 830 becomes 800; Y is clamped the same
                // way against the height.
                if (vPoint.X < 0d)
                {
                    vPoint.X = 0;
                }
                else if (vPoint.X > this.m_Canvas.Bounds.Width)
                {
                    vPoint.X = this.m_Canvas.Bounds.Width;
                }
                if (vPoint.Y < 0d)
                {
                    vPoint.Y = 0;
                }
                else if (vPoint.Y > this.m_Canvas.Bounds.Height)
                {
                    vPoint.Y = this.m_Canvas.Bounds.Height;
                }
                    
                // Setting Coordinate moves the dragged vertex to the clamped position.
                m_Canvas.DragAreaPoint.Coordinate = vPoint;
            }
            
            //改变区域中编辑点位置
            if (e.LeftButton == MouseButtonState.Pressed && m_Canvas.ChangePointInfo != null
           && m_Canvas.StartPointInfo == null)
            {
                // This path moves a held edit point, and only while no StartPointInfo is set.
                this.IsChange = true;
                Vector vector = new Vector(0, 0);
                // The step is the cursor movement since the last event, and the baseline then
                // moves with it. Example: baseline (100,100) and cursor (104,97) give a vector of
                // (4,-3). An unchanged position gives a zero vector.
                if (vPoint != m_Canvas.MoveoffsetPt)
                {
                    vector = vPoint - m_Canvas.MoveoffsetPt;
                    m_Canvas.MoveoffsetPt = vPoint;
                }
                //矩形四个编辑点处理
                if (m_Canvas.ChangeArea is MapRectangle)
                {
                    MapRectangle changeRectangle = (MapRectangle)m_Canvas.ChangeArea;
                    // The opposite corner stays fixed: 0 pairs with 2 and 1 with 3, so
                    // DrawRectangle gets the fixed corner and the moved point. Example: dragging
                    // vertex 1 passes Points[3]. Each return skips the MoveItem forwarding at the
                    // end. An index of -1, when the held point is not in this rectangle, returns
                    // without changes.
                    int index = changeRectangle.Points.IndexOf(m_Canvas.ChangePointInfo);
                    switch (index)
                    {
                        case 0:
                            this.m_Canvas.ChangePointInfo = m_Canvas.ChangePointInfo.ReplacePoint(vector.X, vector.Y);
                            changeRectangle.DrawRectangle(changeRectangle.Points[2],
                                                            m_Canvas.ChangePointInfo);
                             return;
                        case 1:
                            this.m_Canvas.ChangePointInfo = m_Canvas.ChangePointInfo.ReplacePoint(vector.X, vector.Y);
                             changeRectangle.DrawRectangle(changeRectangle.Points[3],
                                                              m_Canvas.ChangePointInfo);
                             return;
                        case 2:
                            this.m_Canvas.ChangePointInfo = m_Canvas.ChangePointInfo.ReplacePoint(vector.X, vector.Y);
                            changeRectangle.DrawRectangle(changeRectangle.Points[0],
                                                               m_Canvas.ChangePointInfo);
                             return;
                        case 3:
                            this.m_Canvas.ChangePointInfo = m_Canvas.ChangePointInfo.ReplacePoint(vector.X, vector.Y);
                             changeRectangle.DrawRectangle(changeRectangle.Points[1],
                                                               m_Canvas.ChangePointInfo);
                             return;
                        default:
                             return;
                    }
                } 
                //圆区域四个编辑点处理
                else if (m_Canvas.ChangeArea is MapEllipse)
                {
                    MapEllipse changeEllipse = (MapEllipse)m_Canvas.ChangeArea;
                    // Same corner pairing as the rectangle: the opposite point stays fixed and
                    // DrawEllipse rebuilds the ellipse from it and the moved point.
                    int index = changeEllipse.Points.IndexOf(m_Canvas.ChangePointInfo);
                    switch (index)
                    {
                        case 0:
                            this.m_Canvas.ChangePointInfo = m_Canvas.ChangePointInfo.ReplacePoint(vector.X, vector.Y);
                            changeEllipse.DrawEllipse(changeEllipse.Points[2],
                                                        m_Canvas.ChangePointInfo);
                            return;
                        case 1:
                            this.m_Canvas.ChangePointInfo = m_Canvas.ChangePointInfo.ReplacePoint(vector.X, vector.Y);
                            changeEllipse.DrawEllipse(changeEllipse.Points[3],
                                                        m_Canvas.ChangePointInfo);
                            return;
                        case 2:
                            this.m_Canvas.ChangePointInfo = m_Canvas.ChangePointInfo.ReplacePoint(vector.X, vector.Y);
                            changeEllipse.DrawEllipse(changeEllipse.Points[0],
                                                        m_Canvas.ChangePointInfo);
                            return;
                        case 3:
                            this.m_Canvas.ChangePointInfo = m_Canvas.ChangePointInfo.ReplacePoint(vector.X, vector.Y);
                            changeEllipse.DrawEllipse(changeEllipse.Points[1],
                                                        m_Canvas.ChangePointInfo);
                            return;
                        default:
                            return;
                    }
                }
            }
            // Reached only when no rectangle or ellipse resize returned early; the move then goes
            // to the MoveItem's own OnMouseButtonMove subscribers.
            if (m_Canvas.MoveItem != null && m_Canvas.MoveItem is MapItemArea
                && ((MapItemArea)m_Canvas.MoveItem).OnMouseButtonMove != null)
            {
                ((MapItemArea)m_Canvas.MoveItem).OnMouseButtonMove(m_Canvas.MoveItem, e);
            }
        }
        /// <summary>
        /// 重载鼠标松开事件.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Subscribers run before the release ends any drag state.
            if (OnMouseButtonUp != null)
            {
                OnMouseButtonUp(sender, e);
            }
            //变换处理
            this.m_Canvas = (MapCanvas)sender;
            //非坐标轴下变换处理
            if (e.ChangedButton == MouseButton.Left)
            {
                // Releasing the left button ends any item drag or move and restores the cursor by
                // clearing its local value.
                if (this.m_Canvas.DragItem != null)
                {
                    this.m_Canvas.DragItem = null;
                    this.m_Canvas.DragSz = new Size(0, 0);
                }
                if (this.m_Canvas.IsMove)
                {
                    this.m_Canvas.IsMove = false;
                    this.ClearValue(FrameworkElement.CursorProperty);
                }
            }
            //区域实现编辑功能
            //区域编辑处理
            m_Canvas.DragAreaPoint = null;
            // A release from any button ends vertex drags and edit-point resizing, so the next
            // move returns to hover detection.
            m_Canvas.ChangePointInfo = null;
            m_Canvas.ChangeArea = null;
            // The release is forwarded last to the MoveItem's OnMouseButtonUp subscribers, when
            // the MoveItem is a MapItemArea that has any.
            if (m_Canvas.MoveItem != null && m_Canvas.MoveItem is MapItemArea
                && ((MapItemArea)m_Canvas.MoveItem).OnMouseButtonUp != null)
            {
                ((MapItemArea)m_Canvas.MoveItem).OnMouseButtonUp(m_Canvas.MoveItem, e);
            }
        }

        /// <summary>
        /// Overrides Clone function.
        /// </summary>
        /// <returns>返回一个地图元素项的实类</returns>
        public IMouseAction Clone()
        {
            // Returns a new empty area on the same canvas; vertices, colours and flags are not
            // carried over.
            return new MapItemArea(this.m_Canvas);
        }

        /// <summary>
        /// Delete removes the canvas's DeleItem from its children, records it through AddDeleteItem
        /// and clears the reference. For a MapItemPie, its ContentItem is removed and recorded
        /// first. It uses m_Canvas as last assigned, which the mouse handlers set from their
        /// sender.
        /// </summary>
        public void KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                if (this.m_Canvas.DeleItem is MapItemPie)
                {
                    this.m_Canvas.Children.Remove(((MapItemPie)this.m_Canvas.DeleItem).ContentItem);
                    this.m_Canvas.AddDeleteItem(((MapItemPie)this.m_Canvas.DeleItem).ContentItem);
                }
                this.m_Canvas.Children.Remove(this.m_Canvas.DeleItem);
                this.m_Canvas.AddDeleteItem(this.m_Canvas.DeleItem);
                this.m_Canvas.DeleItem = null;
            }
        }
        /// <summary>
        /// 按钮定制处理
        /// </summary>
        /// <param name="sender"></param>
        public void OperatingCanvas(object sender)
        {
            // Turns edit mode on for children whose exact type is MapItemArea and off for every
            // other child. The exact-type test switches subclasses off too, and every child must
            // be a MapItem for the cast to work.
            for (int i = 0; ((MapCanvas)sender).Children.Count > i; i++)
            {
                if (((MapCanvas)sender).Children[i].GetType() == typeof(MapItemArea))
                {
                    ((MapItemArea)((MapCanvas)sender).Children[i]).IsCanEdit = true;
                }
                else
                {
                    ((MapItem)((MapCanvas)sender).Children[i]).IsCanEdit = false;
                }
            }
        }
        #endregion

        #region "SaveData 函数 修改"
        /// <summary>
        /// 保存图形流数据.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="stream">The stream.</param>
        public override void SaveData(object sender, MemoryStream stream)
        {
            // The record is assembled in a private buffer first. The order is the draw type, a
            // zero int, the vertex count, each vertex's bytes, nine colour bytes, the version int,
            // the line colour, then the length and bytes of the extension data.
            MemoryStream memStream = new MemoryStream();

            byte[] bytes;
            //写图元类型
            int drawtype = (int)this.m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType()) |
                             (int)MapDrawType.ExtendDataType;

            // The ExtendDataType flag is ORed into the type code that CanvasMapItemManage returns
            // for this class.
            bytes = BitConverter.GetBytes(drawtype);
            memStream.Write(bytes, 0, bytes.Length);

            //写点数目
            int ptCount = 0;

            // A zero count is written first and the real count after it, so the record holds two
            // count slots in a row.
            bytes = BitConverter.GetBytes(ptCount);
            
            memStream.Write(bytes, 0, bytes.Length);
          

            // 由于需要进行坐标轴的变换，
            //所以点集合类型的对象需要下面这种写法。
            ptCount = this.Points.Count;
            bytes = BitConverter.GetBytes(ptCount);
            memStream.Write(bytes, 0, bytes.Length);


            foreach (PointInfo item in this.Points)
            {
                // Each vertex writes its own bytes, given the canvas's current actual width and
                // height.
                bytes = item.GetBytes(m_Canvas.ActualWidth,m_Canvas.ActualHeight);
                memStream.Write(bytes, 0, bytes.Length);
            }

            // Nine single bytes follow: the fill transparency, then p's ARGB; q's ARGB comes next.
            memStream.WriteByte(m_FillTransparency);
            memStream.WriteByte(p.Color.A);
            memStream.WriteByte(p.Color.R);
            memStream.WriteByte(p.Color.G);
            memStream.WriteByte(p.Color.B);

            memStream.WriteByte(q.Color.A);
            memStream.WriteByte(q.Color.R);
            memStream.WriteByte(q.Color.G);
            memStream.WriteByte(q.Color.B);

            //增加线条颜色
            const int VERSION = 12;
            // The version number 12 is written as a 4-byte int ahead of the line colour and
            // extension data.
            bytes = BitConverter.GetBytes(VERSION);
            memStream.Write(bytes, 0, bytes.Length);

            memStream.WriteByte(m_LineBrush.Color.A);
            memStream.WriteByte(m_LineBrush.Color.R);
            memStream.WriteByte(m_LineBrush.Color.G);
            memStream.WriteByte(m_LineBrush.Color.B);

            // A null extension payload is stored as an empty array, so it is written with length
            // 0.
            if (m_extData == null)
            {
                m_extData = new byte[] { };
            }
            bytes = BitConverter.GetBytes(m_extData.Length);
            memStream.Write(bytes, 0, bytes.Length);
            memStream.Write(m_extData, 0, m_extData.Length);

  
            // 4 开始
            long totalDataLen = memStream.ToArray().Length;
            // The outer stream gets the block length as an 8-byte long and then the block, so a
            // reader knows how far the record runs.
            bytes = BitConverter.GetBytes(totalDataLen);
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(memStream.ToArray(), 0, memStream.ToArray().Length);

        }
        #endregion "SaveData 函数 修改"

        /// <summary>
        /// 加载图形数据
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns></returns>
        public override bool LoadData(byte[] bytes, bool isVersion = false)
        {
            // readStartPos counts 4-byte slots. Slot 0 is skipped, slot 1 (bytes 4 to 7) must hold
            // AreaCoords, slot 2 holds the vertex count, and each vertex takes 6 slots (24 bytes).
            int readStartPos = 0;
            int sizeofint = sizeof(int);

            readStartPos++;

            MapDrawType drawtype = (MapDrawType)BitConverter.ToInt32(bytes, readStartPos * sizeofint);
            readStartPos++;
            //不是区域图形丢弃数据
            if (drawtype != MapDrawType.AreaCoords)
            {
                return false;
            }

            int ptCount = BitConverter.ToInt32(bytes, readStartPos * sizeofint);
            readStartPos++;
            // Rejects negative counts and counts whose 24-byte records cannot fit in the rest of
            // the array. Example: 100 bytes remaining after the count allow at most 4 vertices.
            if (ptCount < 0 || ptCount > (bytes.Length - readStartPos * sizeofint) / (6 * sizeofint))
            {
                return false;
            }

            for (int jj = 0; jj < ptCount; jj++)
            {
                byte[] dst = new byte[6 * sizeof(int)];
                Array.Copy(bytes, readStartPos*sizeofint, dst, 0, 6*sizeof(int));

                // Each Add redraws through CollectionChanged. Vertices added before a later false
                // return stay in Points.
                this.Points.Add(new PointInfo(this,dst));

                readStartPos += 6;
            }

            // The nine colour bytes must fit: the last one, at base + 8, has to lie inside the
            // array.
            if (readStartPos * sizeofint + 8 >= bytes.Length)
            {
                return false;
            }
            // Byte layout from base: the fill transparency, then p's A, R, G and B, then q's A, R,
            // G and B at +5 to +8. Assigning the fields directly skips the setters, so alpha is
            // taken as stored.
            this.m_FillTransparency = bytes[readStartPos * sizeofint];
            Color color = new Color();
            color.A = bytes[readStartPos * sizeofint + 1];
            color.R = bytes[readStartPos * sizeofint + 2];
            color.G = bytes[readStartPos * sizeofint + 3];
            color.B = bytes[readStartPos * sizeofint + 4];
            this.p = new SolidColorBrush(color);

            color.A = bytes[readStartPos * sizeofint + 5];
            color.R = bytes[readStartPos * sizeofint + 6];
            color.G = bytes[readStartPos * sizeofint + 7];
            color.B = bytes[readStartPos * sizeofint + 8];
            this.q = new SolidColorBrush(color);

            // A loaded area is closed, but only when it has three or more vertices, as the setter
            // requires.
            IsClosed = true;
            // Advancing two slots covers 8 of the 9 colour bytes; the reads below add 1 to each
            // offset to step over the ninth. Example: if the colours start at byte 40, the version
            // int comes from bytes 49 to 52.
            readStartPos += 2;

            // Without isVersion, no version, line colour or extension data is read. Those keep
            // their current values and the vertices are not rescaled.
            if (isVersion)
            {
                int ver = BitConverter.ToInt32(bytes, readStartPos * sizeofint + 1);
                readStartPos++;
                if (ver >= 1)
                {
                    // Here p is the loop's vertex, not the fill brush field. From version 1 on,
                    // each vertex is rescaled with the canvas's actual width and height.
                    foreach (var p in this.Points)
                    {
                        p.FormatScalePoint(m_Canvas.ActualWidth, m_Canvas.ActualHeight);
                    }
                }
  
                // From version 7 on, the line colour's ARGB follows in the next slot, again offset
                // by 1.
                if (ver >= 7)
                {
                    //增加线条颜色
                    color.A = bytes[readStartPos * sizeofint + 1];
                    color.R = bytes[readStartPos * sizeofint + 2];
                    color.G = bytes[readStartPos * sizeofint + 3];
                    color.B = bytes[readStartPos * sizeofint + 4];
                    this.m_LineBrush = new SolidColorBrush(color);
                    readStartPos++;
                }
                // 拓展数据格式 (以前格式如上面资料，这里是为了兼容才进行判断版本号是否成立) 添加 2014.06.13
                if (ver >= 12)
                {
                    // From version 12 on, a length int precedes the extension bytes. The length
                    // must be non-negative and fit in the rest of the array, otherwise loading
                    // fails after vertices and colours are already set.
                    int dataLen = BitConverter.ToInt32(bytes, readStartPos * sizeofint + 1);
                    readStartPos++;
                    if (dataLen < 0 || dataLen > bytes.Length - (readStartPos * sizeofint + 1))
                    {
                        return false;
                    }
                    byte[] dst = new byte[dataLen];
                    Array.Copy(bytes, readStartPos * sizeofint + 1, dst, 0, dataLen);
                    this.m_extData = dst;
                }
            }
            // A final redraw applies the loaded brushes and closed state, because the fields were
            // assigned without the redrawing setters.
            ReDraw();
            return true;
        }


        #region "Key 函数增加 m_extData 操作同步M LineBrush相同道理"
        public override string Key
        {
            get { return base.Key; }
            set
            {
                // On a real change, the old key is parsed into a GraphicItem tagged with the
                // current IndexID and recorded through AddDeleteItem before the new key is stored.
                // The area is then marked changed, its IndexID reset to 0 and redrawn.
                if (base.Key != value)
                {
                    GraphicItem item = new GraphicItem();
                    item.GetStringToStruct(base.Key);
                    item.IndexID = IndexID;
                    m_Canvas.AddDeleteItem(item);
                    base.Key = value;

                    IsChange = true;
                    IndexID = 0;
                    ReDraw();
                }
            }
        }

        #endregion

        #region "鼠标事件"
        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        public event MouseButtonEventHandler OnMouseButtonDown;

        /// <summary>
        /// 鼠标松开事件
        /// </summary>
        public event MouseButtonEventHandler OnMouseButtonUp;

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        public event MouseEventHandler OnMouseButtonMove;
        #endregion
    }
}
