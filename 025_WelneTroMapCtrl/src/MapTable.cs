/*
 * Draws an editable grid of equal-size cells on a MapCanvas and lets the user hover-select a cell,
 * drag the table or resize it from its corners. All state lives in m_rect (origin and outer size),
 * the row and column sizes and counts, and a sparse dictionary of cell contents keyed by (row,
 * column). Every property setter and mouse step that changes geometry ends in ReDraw, which
 * repaints the grid, the cell text and the edit decorations. OnMouseDown chooses between move and
 * corner resize, OnMouseMove applies the pointer delta, and OnMouseUp ends the drag. SaveData
 * writes a length-prefixed binary record, and LoadData reads the same field order back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// After RowCount, ColumnCount or SetSize, the cell size times the count equals the m_rect
    /// size. The Width and Height setters change only m_rect and leave the cell sizes as they are.
    /// </summary>
    public class MapTable : MapItem, IMouseAction
    {
        /// <summary>
        /// Starts as a single 10 x 10 cell at the origin. The constructor builds the key from a
        /// GraphicItem whose four ids are all -1, then paints once so the visual is never empty.
        /// </summary>
        public MapTable(MapCanvas canvas) : base(canvas)
        {
            double nHeight = m_RowHeight * m_RowCount;
            double nWidth = m_ColumnWidth * m_ColumnCount;
            m_rect = new Rect(new Size(nWidth, nHeight));
            GraphicItem KeyItem = default(GraphicItem);
            KeyItem.ChildClassID = -1;
            KeyItem.ChildID = -1;
            KeyItem.AttributeClassID = -1;
            KeyItem.AttributeID = -1;
            this.Key = KeyItem.GetStringKey();
            m_IsChange = true;
            IndexID = 0;
            ReDraw();
        }
        #region IMouseAction成员
        /// <summary>
        /// Only a SolidColorBrush can be saved, because SaveData casts both brushes to that type.
        /// </summary>
        public Brush BorderBrush
        {
            get { return m_BorderBrush; }
            set
            {
                m_BorderBrush = value;
                ReDraw();
            }
        }
        public Brush BackGroundBrush
        {
            get { return m_BackGroundBrush; }
            set
            {
                m_BackGroundBrush = value;
                this.IsChange = true;
                ReDraw();
            }
        }

        public double RowHeight
        {
            get
            {
                return m_RowHeight;
            }
        }
        public double  ColumnWidth
        {
            get
            {
                return m_ColumnWidth;
            }
        }
        public double BorderThickness
        {
            get
            {
                return m_BorderThickness;
            }
            set
            {
                m_BorderThickness = value;
                ReDraw();
            }
        }
        /// <summary>
        /// Tuple does not overload !=, so this compares references and any newly created tuple
        /// causes a redraw. SetSelectCell does the value comparison that avoids needless repaints.
        /// </summary>
        public Tuple<int, int> SelectCell
        {
            get
            {
                return m_SelectCell;
            }
            set
            {
                if (m_SelectCell != value)
                {
                    m_SelectCell = value;
                    ReDraw();
                }
            }
        }
        /// <summary>
        /// Keeps the cell height and grows or shrinks the table instead. For example, 3 rows of
        /// height 10 give a table 30 high. m_Size is updated as well, so the corner hit tests
        /// follow the new edge.
        /// </summary>
        public int RowCount
        {
            get
            {
                return m_RowCount;
            }
            set
            {
                m_RowCount = value;
                double nHeight = m_RowHeight * m_RowCount;
                double nWidth = m_ColumnWidth * m_ColumnCount;
                m_rect.Width = nWidth;
                m_rect.Height = nHeight;
                m_Size = new Size(nWidth, nHeight);
                ReDraw();
            }
        }
        /// <summary>
        /// Mirrors RowCount: the column width stays fixed and the table width becomes ColumnWidth
        /// times the count.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                return m_ColumnCount;
            }
            set
            { 
                m_ColumnCount = value;
                double nHeight = m_RowHeight * m_RowCount;
                double nWidth = m_ColumnWidth * m_ColumnCount;
                m_rect.Width = nWidth;
                m_rect.Height = nHeight;
                m_Size = new Size(nWidth, nHeight);
                ReDraw();
            }
        }
        #endregion
        #region 成员变量
        private Brush m_BorderBrush = Brushes.Black;
        private Brush m_BackGroundBrush = Brushes.Transparent;
        /// <summary>
        /// The table's top-left position and outer size. GetPoint, every hit test and every drawing
        /// offset are derived from it.
        /// </summary>
        Rect m_rect = new Rect();
        private double m_RowHeight = 10.0;
        private double m_ColumnWidth = 10.0;
        private int m_RowCount = 1;
        private int m_ColumnCount = 1;
        private double m_BorderThickness = 1.0;
        /// <summary>
        /// Sparse: only cells that were given content are present. A key outside the current row
        /// and column counts is kept but never drawn.
        /// </summary>
        Dictionary<Tuple<int, int>, MapTableCell> m_dicCell = new Dictionary<Tuple<int, int>, MapTableCell>();
        /// <summary>
        /// Horizontal gap between a cell's left edge and the start of its text.
        /// </summary>
        public double m_Cellx = 2.00;
        #endregion
        #region 绘制方法
        /// <summary>
        /// Setting this changes only the outer rectangle. The row height, column width and m_Size
        /// are not recomputed.
        /// </summary>
        public override double Width
        {
            get
            {
                return m_rect.Width;
            }
            set
            {
                m_rect.Width = value;
            }
        }
        public override double Height
        {
            get
            {
                return m_rect.Height;
            }
            set
            {
                m_rect.Height = value;
            }
        }

        /// <summary>
        /// Returns null when no content was set for that row and column.
        /// </summary>
        public MapTableCell GetCell(Tuple<int, int> rowandcolumn)
        {
            MapTableCell RetCell = null;
            m_dicCell.TryGetValue(rowandcolumn, out RetCell);
            return RetCell;
        }
        /// <summary>
        /// Replaces any existing entry and stamps the cell with its own row and column before
        /// storing it. A null cell throws when those indexes are set.
        /// </summary>
        public void SetCell(Tuple<int, int> rowandcolumn, MapTableCell cell)
        {
            m_dicCell.Remove(rowandcolumn);
            cell.RowIndex = rowandcolumn.Item1;
            cell.ColumnIndex = rowandcolumn.Item2;
            m_dicCell.Add(rowandcolumn, cell);
            ReDraw();
        }
        /// <summary>
        /// Paints in this order: the edit outline, then the table border, then each cell's
        /// rectangle and text, then the corner handles. Later drawings therefore overlap earlier
        /// ones.
        /// </summary>
        public override void ReDraw()
        {
            using (DrawingContext dc = this.RenderOpen())
            {
                if (IsCanEdit)
                {
                    Pen pen = new Pen();
                    pen.Thickness = 1.0;
                    pen.Brush = Brushes.Blue;
                    Rect rect = new Rect();
                    // The edit outline is enlarged by half the border thickness on every side, so
                    // it surrounds the outer half of the table's stroke.
                    rect.X = m_rect.X - m_BorderThickness / 2.0;
                    rect.Y = m_rect.Y - m_BorderThickness / 2.0;
                    rect.Height = m_rect.Height + m_BorderThickness;
                    rect.Width = m_rect.Width + m_BorderThickness;
                    if (m_IsDelete)
                    {
                        pen.Brush = Brushes.Red;
                    }
                    dc.DrawRectangle(m_BackGroundBrush, pen, rect);
                }
                Pen p = new Pen();
                p.Thickness = m_BorderThickness;
                p.Brush = m_BorderBrush;
                dc.DrawRectangle(m_BackGroundBrush, p, m_rect);
                for (int i = 0; i < m_RowCount; i++)
                {
                    for (int j = 0; j < m_ColumnCount; j++)
                    {
                        Rect singlerect = new Rect();
                        singlerect.Height = m_RowHeight;
                        singlerect.Width = m_ColumnWidth;
                        // Each cell's top-left corner is the table origin plus its row times
                        // RowHeight and its column times ColumnWidth.
                        singlerect.Y = GetPoint().Y + i * m_RowHeight;
                        singlerect.X = GetPoint().X + j * m_ColumnWidth;
                        Pen rectpen = new Pen();
                        rectpen.Thickness = m_BorderThickness;
                        rectpen.Brush = m_BorderBrush;
                        Brush rectbrush = m_BackGroundBrush;
                        // The selected cell is only visibly highlighted when m_IsDelete is set.
                        // Otherwise it keeps the normal background.
                        if (SelectCell != null && SelectCell.Item1 == i && SelectCell.Item2 == j)
                        {
                            if (m_IsDelete)
                            {
                                // A semi-transparent brush parsed from a #AARRGGBB string.
                                rectbrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F0000FF"));
                            }else
                            {
                                rectbrush = m_BackGroundBrush;
                            }
                        }
                        dc.DrawRectangle(rectbrush, rectpen, singlerect);
                        MapTableCell cell =GetCell(new Tuple<int,int>(i,j)) ;
                        if (cell != null)
                        {
                            DrawCellContent(cell, dc, i, j);
                        }
                    }
                }
                // Draws four 3 x 3 squares around the corners. With the origin at (50, 30) and a
                // width of 100, the top-left handle starts at (48, 28) and the top-right handle at
                // (149, 28).
                if (m_IsDelete)
                { 
                    Pen myPen = new Pen();
                    myPen.Thickness = 1.0;
                    myPen.Brush = Brushes.Blue;
                    Point pt = GetPoint();
                    Rect rect=new Rect();
                    rect.X = pt.X-2;
                    rect.Y = pt.Y-2;
                    rect.Width = 3;
                    rect.Height = 3;
                    dc.DrawRectangle(Brushes.Transparent, myPen, rect);
                    rect.X = pt.X + m_rect.Width-1;
                    rect.Y = pt.Y - 2;
                    rect.Width = 3;
                    rect.Height = 3;
                    dc.DrawRectangle(Brushes.Transparent, myPen, rect);
                    rect.X = pt.X + m_rect.Width - 1;
                    rect.Y = pt.Y + m_rect.Height - 1;
                    rect.Width = 3;
                    rect.Height = 3;
                    dc.DrawRectangle(Brushes.Transparent, myPen, rect);
                    rect.X = pt.X - 2;
                    rect.Y = pt.Y + m_rect.Height - 1;
                    rect.Width = 3;
                    rect.Height = 3;
                    dc.DrawRectangle(Brushes.Transparent, myPen, rect);
                }
                dc.Close();
            }
        }
        public override bool IsCanEdit
        {
            get
            {
                return base.IsCanEdit;
            }
            set
            {
                base.IsCanEdit = value;
                ReDraw();
            }
        }

        /// <summary>
        /// Lays out the cell text with the cell's font family, size and colour. Bold text uses
        /// FontWeights.Black, and the text is centred vertically inside its row.
        /// </summary>
        private void DrawCellContent(MapTableCell cell,DrawingContext drawingContext,int row,int column)
        {
            FormattedText NewFormattedText = new FormattedText(cell.Content,
                           new System.Globalization.CultureInfo("zh-Hans"),
                           FlowDirection.LeftToRight,
                           new Typeface(cell.ConentFontFamily),
                        cell.FontSize,
                           cell.FontColor);
            if(cell.FontThick)
            {
                NewFormattedText.SetFontWeight(FontWeights.Black);
            }else
            {
                NewFormattedText.SetFontWeight(FontWeights.Normal);
            }
            if (cell.FontItalic)
            {
                NewFormattedText.SetFontStyle(FontStyles.Italic);
            }
            else
            {
                NewFormattedText.SetFontStyle(FontStyles.Normal);
            }
            // The height is measured before MaxTextHeight and MaxTextWidth are set, so the offset
            // uses the unconstrained text height.
            double y=NewFormattedText.Height;
            double yy = this.m_RowHeight - y;
            NewFormattedText.MaxTextHeight = this.m_RowHeight;
            NewFormattedText.MaxTextWidth = this.m_ColumnWidth;
            // The spare height is halved only when it is positive. Text taller than the row keeps
            // the negative offset, so its bottom lines up with the row's bottom edge.
            if (yy > 0)
            {
                yy = yy / 2.0;
            }
            Point pt= GetPoint();
            // With the origin at (50, 30), 25 x 20 cells, cell (1, 2), text 12 high and m_Cellx 2:
            // yy = (20 - 12) / 2 = 4, so the text is drawn at (102, 54).
            Point ptCell = new Point(pt.X + column * this.m_ColumnWidth+this.m_Cellx, pt.Y + row * this.m_RowHeight + yy);
            drawingContext.DrawText(NewFormattedText, ptCell);
        }
        #endregion

        public void ClearAllCellData()
        {
            m_dicCell.Clear();
            ReDraw();
        }

        /// <summary>
        /// The top-left corner comes straight from m_rect.
        /// </summary>
        public override Point GetPoint()
        {
            return new Point(m_rect.X, m_rect.Y);
        }

        /// <summary>
        /// Keeps m_Pt in step with m_rect because the corner hit tests in the mouse handlers read
        /// m_Pt. The redraw is optional so callers can batch changes.
        /// </summary>
        public override void SetPoint(Point pt, bool bReDraw = false)
        {
            m_rect.X = pt.X;
            m_rect.Y = pt.Y;
            m_Pt = new Point(m_rect.X, m_rect.Y);
            m_IsChange = true;
            if (bReDraw == true)
            {
                ReDraw();
            }
        }

        public override double ActualHeight
        {
            get
            {
                return m_rect.Height;
            }
        }

        public override double ActualWidth
        {
            get
            {
                return m_rect.Width;
            }
        }

        /// <summary>
        /// Returns the top-left corner of a cell without checking bounds. With the origin at (50,
        /// 30), 25 x 20 cells and (row 1, column 2), the result is (100, 50).
        /// </summary>
        public Point GetCellPoint(Tuple<int, int> tuple)
        {
            Point pt=new Point();
            Point p = GetPoint();
            pt.Y = p.Y + m_RowHeight * tuple.Item1;
            pt.X = p.X + m_ColumnWidth * tuple.Item2;
            return pt;
        }

        /// <summary>
        /// Unlike RowCount and ColumnCount, this keeps the counts and divides the new size among
        /// them. A size of 100 x 40 with 4 columns and 2 rows gives cells 25 wide and 20 high.
        /// </summary>
        public override void SetSize(Size size, bool bReDraw = false)
        {
            this.m_rect.Width = size.Width;
            this.m_rect.Height = size.Height;
            this.m_ColumnWidth = this.m_rect.Width / this.m_ColumnCount;
            this.m_RowHeight = this.m_rect.Height / this.m_RowCount;
            this.m_Size = size;
            this.m_IsChange = true;
            if (bReDraw)
            {
                this.ReDraw();
            }
        }


        /// <summary>
        /// The table itself is the visual that gets shown.
        /// </summary>
        public override Visual GetShowObject()
        {
            return this;
        }

        #region IMouseAction成员
        public event MouseButtonEventHandler OnMouseButtonDown;
        public event MouseButtonEventHandler OnMouseButtonUp;
        public event MouseEventHandler OnMouseButtonMove;

        /// <summary>
        /// Raises the event first, then ends any move or resize so later moves go back to hover
        /// selection.
        /// </summary>
        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (OnMouseButtonUp != null)
            {
                OnMouseButtonUp(sender, e);
            }
            m_IsCanMove = false;
        }
        /// <summary>
        /// m_IsCanMove is true between mouse down and up. m_Point holds the last pointer position
        /// in canvas coordinates, from which each move delta is taken.
        /// </summary>
        bool m_IsCanMove;
        Point m_Point;
        SizeChangeDirection m_SizeChangeDir;
        Tuple<int, int> m_SelectCell;
        /// <summary>
        /// Chooses what the coming drag will do. A press within 3 units of a corner means resize
        /// from that corner, and any other press means move the whole table.
        /// </summary>
        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (OnMouseButtonDown != null)
            {
                OnMouseButtonDown(sender, e);
            }
            // A left double-click while a cell is selected does not start a drag, so the selection
            // remains for whatever handles the double-click.
            if (m_SelectCell != null && e.ClickCount == 2 && e.LeftButton == MouseButtonState.Pressed)
            {
                m_IsCanMove = false;
                return;
            }
            m_IsCanMove = true;
            m_Point = e.GetPosition(m_Canvas);
            // The corners are tested in the order top-left, top-right, bottom-right, bottom-left.
            // They use m_Pt and m_Size, not m_rect.
            if (Math.Abs(m_Point.X - this.m_Pt.X) < 3 && Math.Abs(m_Point.Y - this.m_Pt.Y) < 3)
            {
                m_SizeChangeDir = SizeChangeDirection.LeftUp;
                return;
            }
            if ((Math.Abs(m_Point.X - (this.m_Pt.X + this.m_Size.Width))) < 3 && Math.Abs(m_Point.Y - this.m_Pt.Y) < 3)
            {
                m_SizeChangeDir = SizeChangeDirection.RightUp;
                return;
            }
            if ((Math.Abs(m_Point.X - (this.m_Pt.X + this.m_Size.Width))) < 3 && (Math.Abs(m_Point.Y - (this.m_Pt.Y + this.m_Size.Height))) < 3)
            {
                m_SizeChangeDir = SizeChangeDirection.RightDown;
                return;
            }
            if ((Math.Abs(m_Point.X - this.m_Pt.X)) < 3 && (Math.Abs(m_Point.Y - (this.m_Pt.Y + this.m_Size.Height))) < 3)
            {
                m_SizeChangeDir = SizeChangeDirection.LeftDown;
                return;
            }
            m_SizeChangeDir = SizeChangeDirection.None;
        }
        /// <summary>
        /// Converts a canvas point to the cell under it. With the origin at 50 and columns 25 wide,
        /// x = 110 gives Floor(60 / 25) = column 2. Points on or outside the border clear the
        /// selection, because the test uses strict inequalities.
        /// </summary>
        void SetSelectCell(Point point )
        {
            Point pt = this.GetPoint();
            if ((pt.X < point.X && pt.Y < point.Y && pt.X + this.ActualWidth > point.X
                        && pt.Y + this.ActualHeight > point.Y))
            {
                double xpoint = point.X - pt.X;
                double ypoint = point.Y - pt.Y;
                int column = (int)Math.Floor(xpoint / this.m_ColumnWidth);
                int row = (int)Math.Floor(ypoint / this.m_RowHeight);
                // Assigning only when row or column really changes avoids a redraw on every
                // pointer move within the same cell.
                if (this.SelectCell == null || this.SelectCell.Item1 != row || this.SelectCell.Item2 != column)
                {
                    this.SelectCell = new Tuple<int, int>(row, column);
                }
            }
            else
            {
                SelectCell = null;
            }
        }
        /// <summary>
        /// When no drag is active, this only tracks the hovered cell. While dragging, it moves or
        /// resizes the table by the pointer delta since the last event, then picks a cursor.
        /// </summary>
        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (OnMouseButtonMove != null)
            {
                OnMouseButtonMove(sender, e);
            }
            Point pt= e.GetPosition(m_Canvas);
            if (m_IsCanMove == false)
            {
                SetSelectCell(pt);
                return;
            }else
            {
                // A drag clears the cell selection so the highlight does not follow a stale cell.
                SelectCell = null;
            }
            // The delta must be taken before m_Point is overwritten. Otherwise every move after
            // the first would be measured from the wrong position.
            Vector v = pt - m_Point;
            m_Point = pt;
            if (m_IsCanMove == true && m_SizeChangeDir == SizeChangeDirection.None)
            {
                Point pt1;
                pt1 = new Point(GetPoint().X + v.X, GetPoint().Y + v.Y);
                this.SetPoint(pt1, true);
            }
            else if (m_SizeChangeDir != SizeChangeDirection.None)
            {
                this.editSize(v);
            }
            // The cursor is checked against the new position and size. The diagonal corners
            // (top-left and bottom-right) get SizeNWSE, the other two get SizeNESW, and anywhere
            // else gets SizeAll.
            if (Math.Abs(m_Point.X - this.m_Pt.X) < 3 && Math.Abs(m_Point.Y - this.m_Pt.Y) < 3)
            {
                m_Canvas.Cursor = Cursors.SizeNWSE;
                return;
            }
            if ((Math.Abs(m_Point.X - (this.m_Pt.X + this.m_Size.Width))) < 3 && Math.Abs(m_Point.Y - this.m_Pt.Y) < 3)
            {
                m_Canvas.Cursor = Cursors.SizeNESW;
                return;
            }
            if ((Math.Abs(m_Point.X - (this.m_Pt.X + this.m_Size.Width))) < 3 && (Math.Abs(m_Point.Y - (this.m_Pt.Y + this.m_Size.Height))) < 3)
            {
                m_Canvas.Cursor = Cursors.SizeNWSE;
                return;
            }
            if ((Math.Abs(m_Point.X - this.m_Pt.X)) < 3 && (Math.Abs(m_Point.Y - (this.m_Pt.Y + this.m_Size.Height))) < 3)
            {
                m_Canvas.Cursor = Cursors.SizeNESW;
                return;
            }
            m_Canvas.Cursor = Cursors.SizeAll;
        }
        /// <summary>
        /// Applies the pointer delta to the corner chosen on mouse down, so the opposite corner
        /// stays fixed. The guards test m_Size and reject the whole step if either dimension would
        /// become zero or negative.
        /// </summary>
        private void editSize(Vector scanel)
        {
            Size size = new Size(this.ActualWidth, this.ActualHeight);
            Point pt = GetPoint();
            if (m_SizeChangeDir == SizeChangeDirection.None)
            {
                return;
            }
            else if (m_SizeChangeDir == SizeChangeDirection.RightDown)
            {
                // Dragging the bottom-right corner only grows or shrinks the size. The origin does
                // not move.
                if (m_Size.Height + scanel.Y > 0 && m_Size.Width + scanel.X > 0)
                {
                    size.Height += scanel.Y;
                    size.Width += scanel.X;
                }
            }
            else if (m_SizeChangeDir == SizeChangeDirection.LeftUp)
            {
                // Dragging the top-left corner by (5, 3) reduces the width by 5 and the height by
                // 3 and moves the origin by (5, 3). This keeps the bottom-right corner in place.
                if (m_Size.Height - scanel.Y > 0 && m_Size.Width - scanel.X > 0)
                {
                    size.Height -= scanel.Y;
                    size.Width -= scanel.X;
                    pt.X += scanel.X;
                    pt.Y += scanel.Y;
                }
            }
            else if (m_SizeChangeDir == SizeChangeDirection.RightUp)
            {
                if (m_Size.Height - scanel.Y > 0 && m_Size.Width + scanel.X > 0)
                {
                    size.Height -= scanel.Y;
                    size.Width += scanel.X;
                    pt.Y += scanel.Y;
                }
            }
            else if (m_SizeChangeDir == SizeChangeDirection.LeftDown)
            {
                if (m_Size.Height + scanel.Y > 0 && m_Size.Width - scanel.X > 0)
                {
                    size.Height += scanel.Y;
                    size.Width -= scanel.X;
                    pt.X += scanel.X;
                }
            }
            // SetSize runs without a redraw and recomputes the cell sizes. SetPoint then moves the
            // origin and repaints once with both changes applied.
            this.SetSize(size);
            this.SetPoint(pt, true);
        }
        public void KeyDown(object sender, KeyEventArgs e)
        {

        }

        #endregion
        public void SetMapItemToTableCell(int rowIndex, int columnIndex, MapItem mapitem)
        {
            
        }
        /// <summary>
        /// The sender must be a MapCanvas, or the cast throws. Only children whose exact type is
        /// MapTable are switched to edit mode, so subclasses are skipped.
        /// </summary>
        public void OperatingCanvas(object sender)
        {
            for (int index = 0; index < ((MapCanvas)sender).Children.Count; index++)
            {
                if (((MapCanvas)sender).Children[index].GetType() == typeof(MapTable))
                {
                    ((MapTable)((MapCanvas)sender).Children[index]).IsCanEdit = true;
                }
            }
        }
        /// <summary>
        /// Returns a fresh table on the same canvas with the constructor defaults. None of this
        /// table's sizes, counts, brushes or cells are carried over.
        /// </summary>
        public IMouseAction Clone()
        {
            return new MapTable(m_Canvas);
        }
        /// <summary>
        /// Builds the record in a separate stream so its byte length can be written in front of it.
        /// Multi-byte values use BitConverter's native byte order, and the field order must match
        /// LoadData exactly.
        /// </summary>
        public override void SaveData(object sender, System.IO.MemoryStream stream)
        {
            System.IO.MemoryStream newstream = new System.IO.MemoryStream();
            ShowModel showModel = m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType());
            // The show model comes first as an int. LoadData skips these 4 bytes rather than
            // reading them.
            byte[] dataList = BitConverter.GetBytes((int)showModel);
            newstream.Write(dataList, 0, dataList.Length);
            byte bColor;
            // Each colour is written in R, A, G, B order, not ARGB, and LoadData reads it back in
            // that same order.
            bColor = ((SolidColorBrush)this.m_BorderBrush).Color.R;
            newstream.WriteByte(bColor);
            bColor = ((SolidColorBrush)this.m_BorderBrush).Color.A;
            newstream.WriteByte(bColor);
            bColor = ((SolidColorBrush)this.m_BorderBrush).Color.G;
            newstream.WriteByte(bColor);
            bColor = ((SolidColorBrush)this.m_BorderBrush).Color.B;
            newstream.WriteByte(bColor);
            bColor = ((SolidColorBrush)this.m_BackGroundBrush).Color.R;
            newstream.WriteByte(bColor);
            bColor = ((SolidColorBrush)this.m_BackGroundBrush).Color.A;
            newstream.WriteByte(bColor);
            bColor = ((SolidColorBrush)this.m_BackGroundBrush).Color.G;
            newstream.WriteByte(bColor);
            bColor = ((SolidColorBrush)this.m_BackGroundBrush).Color.B;
            newstream.WriteByte(bColor);
            dataList = BitConverter.GetBytes(this.m_rect.Width);
            newstream.Write(dataList, 0, dataList.Length);
            dataList = BitConverter.GetBytes(this.m_rect.Height);
            newstream.Write(dataList, 0, dataList.Length);
            dataList = BitConverter.GetBytes(this.m_rect.X);
            newstream.Write(dataList, 0, dataList.Length);
            dataList = BitConverter.GetBytes(this.m_rect.Y);
            newstream.Write(dataList, 0, dataList.Length);
            dataList = BitConverter.GetBytes(this.m_RowHeight);
            newstream.Write(dataList, 0, dataList.Length);
            dataList = BitConverter.GetBytes(this.m_ColumnWidth);
            newstream.Write(dataList, 0, dataList.Length);
            // The counts are 4-byte ints, while the sizes, thickness and text inset are 8-byte
            // doubles.
            dataList = BitConverter.GetBytes(this.m_RowCount);
            newstream.Write(dataList, 0, dataList.Length);
            dataList = BitConverter.GetBytes(this.m_ColumnCount);
            newstream.Write(dataList, 0, dataList.Length);
            dataList = BitConverter.GetBytes(this.m_BorderThickness);
            newstream.Write(dataList, 0, dataList.Length);
            dataList = BitConverter.GetBytes(this.m_Cellx);
            newstream.Write(dataList, 0, dataList.Length);
            dataList = BitConverter.GetBytes(this.m_GroupIndex);
            newstream.Write(dataList, 0, dataList.Length);
            // The cell count comes before the cells. Each cell is stored as its row int, its
            // column int, then the bytes produced by MapTableCell.GetBytes.
            int nCount = this.m_dicCell.Count;
            dataList = BitConverter.GetBytes(nCount);
            newstream.Write(dataList, 0, dataList.Length);
            foreach (KeyValuePair<Tuple<int, int>, MapTableCell> keyvalue in this.m_dicCell)
            {
                dataList = BitConverter.GetBytes(keyvalue.Key.Item1);
                newstream.Write(dataList, 0, dataList.Length);
                dataList = BitConverter.GetBytes(keyvalue.Key.Item2);
                newstream.Write(dataList, 0, dataList.Length);
                dataList = keyvalue.Value.GetBytes();
                newstream.Write(dataList, 0, dataList.Length);
            }
            newstream.Write(dataList, 0, dataList.Length);
            // The length prefix is a long (newstream.Length), so it takes 8 bytes in the outer
            // stream.
            dataList = BitConverter.GetBytes(newstream.Length);
            stream.Write(dataList, 0, dataList.Length);
            dataList = newstream.ToArray();
            stream.Write(dataList, 0, dataList.Length);
        }
        /// <summary>
        /// Expects bytes to begin at the show-model int of a SaveData record. It restores every
        /// field in the same order and repaints once at the end.
        /// </summary>
        public override bool LoadData(byte[] bytes, bool isVersion = false)
        {
            // Starts past the 4-byte show model that SaveData writes first.
            int offset = 4;
            System.Windows.Media.Color bColor;
            bColor = new System.Windows.Media.Color();
            byte bR, bA, bG, bB;
            bR=bytes[offset];
            ++offset;
            bA = bytes[offset];
            ++offset;
            bG = bytes[offset];
            ++offset;
            bB= bytes[offset];
            ++offset;
            bColor.R = bR;
            bColor.A = bA;
            bColor.G = bG;
            bColor.B = bB;
            this.m_BorderBrush = new SolidColorBrush(bColor);
            bR = bytes[offset];
            ++offset;
            bA = bytes[offset];
            ++offset;
            bG = bytes[offset];
            ++offset;
            bB = bytes[offset];
            ++offset;
            bColor.R = bR;
            bColor.A = bA;
            bColor.G = bG;
            bColor.B = bB;
            this.m_BackGroundBrush = new SolidColorBrush(bColor);
            double dWith = BitConverter.ToDouble(bytes, offset);
            offset += 8;
            double dHeight = BitConverter.ToDouble(bytes, offset);
            offset += 8;
            double dX = BitConverter.ToDouble(bytes, offset);
            offset += 8;
            double dY = BitConverter.ToDouble(bytes, offset);
            offset += 8;
            this.m_rect = new Rect();
            m_rect.Width = dWith;
            m_rect.Height = dHeight;
            m_rect.X = dX;
            m_rect.Y = dY;
            // m_Pt and m_Size are restored alongside m_rect so the corner hit tests match the
            // loaded geometry.
            this.m_Pt = new Point(dX, dY);
            this.m_Size = m_rect.Size;
            this.m_RowHeight = BitConverter.ToDouble(bytes, offset);
            offset += 8;
            this.m_ColumnWidth = BitConverter.ToDouble(bytes, offset);
            offset += 8;
            this.m_RowCount = BitConverter.ToInt32(bytes, offset);
            offset += 4;
            this.m_ColumnCount = BitConverter.ToInt32(bytes, offset);
            offset += 4;
            this.m_BorderThickness = BitConverter.ToDouble(bytes, offset);
            offset += 8;
            this.m_Cellx = BitConverter.ToDouble(bytes, offset);
            offset += 8;
            this.m_GroupIndex = BitConverter.ToInt32(bytes, offset);
            offset += 4;
            int nCount = BitConverter.ToInt32(bytes, offset);
            offset += 4;
            // A new dictionary replaces the old one, so cells from before the load do not survive.
            this.m_dicCell = new Dictionary<Tuple<int, int>, MapTableCell>();
            for (int index = 0; index < nCount; index++)
            {
                int x = BitConverter.ToInt32(bytes, offset);
                offset += 4;
                int y = BitConverter.ToInt32(bytes, offset);
                offset += 4;
                Tuple<int, int> keyValue = new Tuple<int, int>(x, y);
                // The cell reader advances offset past however many bytes that cell used.
                MapTableCell cell = MapTableCell.BytesToObject(bytes, ref offset);
                m_dicCell.Add(keyValue, cell);
            }
            offset += 4;
            this.ReDraw();
            // Returns true once parsing finishes. An array that is too short throws from the
            // indexers or BitConverter instead.
            return true;
        }
    }
}
