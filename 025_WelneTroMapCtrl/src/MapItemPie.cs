
/*
 * Draws a gauge-style wedge inside a rectangle shape. The rectangle's corners come from
 * MapRectangle, and a separate PiePiece child on the same canvas draws either a half-circle arc or
 * a full pie whose angle shows a numeric value. Any size change, mouse drag, ArceWidth change or
 * Value change runs MapItemPie_SizeChange. That method recomputes the pie's centre and radii from
 * the rectangle, and DrawPie then maps the value to an angle between MinValue and MaxValue. ReDraw
 * must run before SetPropertyName, because ReDraw assigns the PiePiece to ContentItem, which key
 * registration and Delete handling both use. SaveData and LoadData share one byte layout, read
 * back in the order it is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 动画绘制类
    /// </summary>
    public class MapItemPie : MapRectangle, IMouseAction
    {
        /// <summary>
        /// Created once in the constructor with this item as its owner; this is the visual the
        /// wedge appears in, and ReDraw adds it to the canvas.
        /// </summary>
        private PiePiece m_pie;
        /// <summary>
        /// Set by LoadData when the canvas is in EditItemModel; once true, ReDraw draws the shape
        /// even when the canvas model is the default ShowModel.
        /// </summary>
        private bool m_isShow;
        /// <param name="canvas"></param>
        public MapItemPie(MapCanvas canvas)
            : base(canvas)
        {
            // m_pie must exist before the setters below run, because LineBrush and ArceWidth both
            // use it; the ArceWidth setter also triggers the first geometry pass.
            m_pie = new PiePiece(canvas,this);
            m_pie.ChangeingDegree += m_pie_ChangeingDegree;
            // Rebuilt corners (DrawRectangle) and mouse drags both lead to a fresh centre and
            // radius for the pie.
            this.SizeChange += MapItemPie_SizeChange; 
            this.OnMouseButtonMove += MapItemPie_OnMouseButtonMove;
            this.IsFull = false;
            this.LineBrush = System.Windows.Media.Brushes.Black;
            this.ArceWidth = 5;
        }
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MapItemPie_OnMouseButtonMove(object sender, EventArgs e)
        {
            MapItemPie_SizeChange();
        }
        /// <summary>
        /// Starts empty so SaveData can always encode it; only a non-null name replaces it, and
        /// LoadData restores it.
        /// </summary>
        private string m_BindingPropertyName = "";
        /// <summary>
        /// 绑定值的具体名称
        /// </summary>
        public string BindingPropertyName
        {
            get
            {
                return m_BindingPropertyName;
            }
        }
        /// <summary>
        /// Holds the PiePiece once ReDraw has run; it is the entry registered under Key in
        /// DicUiClassMapItem, and KeyDown removes it together with this item on Delete.
        /// </summary>
        public MapItem ContentItem
        {
            set;
            get;
        }
        /// <summary>
        /// 获取展示图形
        /// </summary>
        /// <returns></returns>
        public override System.Windows.Media.Visual GetShowObject()
        {
            return this;
        }
        /// <summary>
        /// 重绘
        /// </summary>
        public override void ReDraw()
        {
            // Assigned on every redraw, so ContentItem is set from the first ReDraw onward; the
            // pie is added to the canvas only once, and only after this rectangle itself is on it.
            ContentItem = m_pie;
            if (m_Canvas.Children.Contains(this))
            {
                if(!m_Canvas.Children.Contains(m_pie))
                  m_Canvas.Children.Add(m_pie);
            }
            // The shape is drawn when the canvas is in a non-default model or after LoadData
            // flagged edit mode; otherwise the rectangle's own drawing is cleared.
            if (m_Canvas.Model != default(ShowModel) || m_isShow)
            {
                // Setting Value already runs a layout and DrawPie(180); with the default MinValue
                // = MaxValue = 0, DrawPie uses the raw value, so this gives a 180-degree wedge.
                // The layout runs again after base.ReDraw so the pie is computed from the
                // rectangle as it stands afterwards.
                this.Value = 180;
                base.ReDraw();
                MapItemPie_SizeChange();
            }
            else
            {
                // Opening and immediately closing the render context replaces this visual's
                // content with nothing, hiding the rectangle in the default model.
                System.Windows.Media.DrawingContext context = this.RenderOpen();
                context.Close();
            }
        }
        /// <summary>
        /// 当中心半径变化时
        /// </summary>
        void MapItemPie_SizeChange()
        {
            m_pie.IsChange = true;
            // GetPoint gives the rectangle's reference corner, so the centres below are offsets
            // from it.
            System.Windows.Point referPt = GetPoint();
            // Full pie: centred in the rectangle with a radius of half the shorter side, e.g. 100
            // × 60 gives a centre at (50, 30) from the reference corner and radius 30; InnerRadius
            // is not touched in this mode.
            if (IsFull)
            {
                m_pie.CentreY = (Height / 2) + referPt.Y;
                m_pie.CentreX = (Width / 2) + referPt.X;
                if (Width > Height)
                {
                    m_pie.Radius = Height / 2;
                }
                else
                {
                    m_pie.Radius = Width / 2;
                }
            }
            else
            {
                // Half circle: the centre sits at the middle of the bottom edge. The radius is the
                // smaller of half the width and the height, and InnerRadius is radius minus
                // ArceWidth, clamped at 0. E.g. 100 × 80 with ArceWidth 5 gives radius 50 and
                // inner 45, 100 × 30 gives radius 30 and inner 25, and ArceWidth 40 on the latter
                // gives inner 0.
                m_pie.CentreY = Height + referPt.Y;
                m_pie.CentreX = Width / 2 + referPt.X;
                if ((Width / 2) < Height)
                {
                    m_pie.Radius = Width / 2;
                    m_pie.InnerRadius = m_pie.Radius - ArceWidth;
                    if (m_pie.InnerRadius < 0)
                    {
                        m_pie.InnerRadius = 0;
                    }
                }
                else
                {
                    m_pie.Radius = Height;
                    m_pie.InnerRadius = m_pie.Radius - ArceWidth;
                    if (m_pie.InnerRadius < 0)
                    {
                        m_pie.InnerRadius = 0;
                    }
                }
            }
            // Recomputes the wedge angle for the current value using the new geometry.
            DrawPie(m_value);
        }

        /// <summary>
        /// 内半径的最大值，当为半圆时，该值为真正的半径；
        /// </summary>
        public double MaxLine
        {
            get
            {
                return m_pie.Radius;
            }
        }

        /// <summary>
        /// 当前为半圆时，必须取值于0-180之间
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private double m_pie_ChangeingDegree(double obj)
        {
            // Callback PiePiece invokes with a requested angle. In half-circle mode the angle is
            // folded with % 181, so 0–180 pass unchanged and 200 becomes 19, while negative inputs
            // stay negative; in full mode NaN is returned.
            if (!IsFull)
            {
                return obj % 181;
            }
            else
            {
                return double.NaN;
            }
        }
        /// <summary>
        /// Thickness of the half-circle ring; each assignment recomputes the geometry, and it only
        /// affects InnerRadius in half-circle mode.
        /// </summary>
        private double m_ArceWidth;
        public double ArceWidth
        {
            get
            {
                return m_ArceWidth;
            }
            set
            {
                m_ArceWidth = value;
                MapItemPie_SizeChange();
            }
        }
        /// <summary>
        /// 是否为饼形
        /// </summary>
        public bool IsFull
        {
            // Plain auto-property: changing it does not trigger a relayout, so the new shape
            // appears on the next size change, value change or ReDraw.
            get;
            set;
        }
        /// <summary>
        /// Both default to 0; while they are equal, or either is NaN, DrawPie uses Value directly
        /// as the angle instead of scaling it.
        /// </summary>
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        private double m_value;
        public double Value
        {
            get
            {
                return m_value;
            }
            set
            {
                // Every assignment, even of the same value, relays out and redraws the pie.
                m_value = value;
                MapItemPie_SizeChange();
            }
        }
        /// <summary>
        /// 绘画扇形值
        /// </summary>
        /// <param name="value"></param>
        private void DrawPie(double value)
        {
            // Below MinValue the wedge clamps to empty, and above MaxValue to the whole shape (180
            // or 360), but only when the range is non-zero. Comparisons with NaN are false, so NaN
            // limits fall through to the raw branch.
            if (m_pie != null)
            {
                if (value < MinValue && MinValue != MaxValue)
                {
                    m_pie.WedgeAngle = 0;
                }
                else if (value > MaxValue && MinValue != MaxValue)
                {
                    if (!IsFull)
                        m_pie.WedgeAngle = 180;
                    else
                        m_pie.WedgeAngle = 360;
                }
                else if (!double.IsNaN(MaxValue) && !double.IsNaN(MinValue) && (MinValue != MaxValue))
                {
                    //取值范围
                    
                    double range = MaxValue - MinValue;
                    // Linear scale across the range: for a half circle with Min 0, Max 100 and
                    // value 25 the angle is 180 / 100 × 25 = 45 degrees; a full pie gives 90.
                    if(!IsFull)
                    {
                    double OneLine= 180 / range;
                    double wedgeAngle = OneLine * (value - MinValue);
                    m_pie.WedgeAngle = wedgeAngle;
                    }
                    else
                    {
                    double OneLine = 360 / range;
                    double wedgeAngle = OneLine * (value - MinValue);
                    m_pie.WedgeAngle = wedgeAngle;
                    }
                }
                else
                {
                    // Min equals Max or a limit is NaN: the value itself is the angle in both
                    // modes.
                    if (!IsFull)
                    {
                        m_pie.WedgeAngle = value;
                    }
                    else
                    {
                        
                        m_pie.WedgeAngle = value;
                    }
                }
            }
            m_pie.ReDraw();

           
        }
        /// <summary>
        /// This is the pie's fill, not a stroke; setting it also redraws the pie, and reading it
        /// throws if m_pie was not created.
        /// </summary>
        public System.Windows.Media.Brush LineBrush
        {
            get
            {
                if (m_pie == null)
                {
                    throw new Exception("初始化动画绘制圆类失败");
                }
                return m_pie.Fill;
            }
            set
            {
                if (m_pie != null)
                {
                    m_pie.Fill = value;
                }
                m_pie.ReDraw();
            }
        }
        /// <returns></returns>
        public IMouseAction Clone()
        {
            // Creates a fresh pie on the same canvas with default settings; nothing from this
            // instance is copied.
            return new MapItemPie(this.m_Canvas);
        }
        /// <param name="data"></param>
        public override void SetObject(string data)
        { 
            // Text that is null, or that does not parse as a double in the current culture, is
            // ignored; a number becomes Value and so redraws the wedge.
            if(data==null)
            {
              return;
            }
            if (this.m_BindingPropertyName != null)
            {
                string va = data;
                double result;
                if (va != null && double.TryParse(va, out result))
                {
                    Value = (double)result;
                }
            }
        }

        /// <summary>
        /// 设置绑定的值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="propertyName"></param>
        public void SetPropertyName(string key, string propertyName)
        {
            // A null propertyName keeps the current binding name. DicUiClassMapItem groups items
            // by key; this moves ContentItem from the list under the old Key to the list under the
            // new key, drops the old list once it is empty, and never adds the item twice.
            // ContentItem must already be set by ReDraw.
            IsChange = true;
            if (propertyName != null)
                m_BindingPropertyName = propertyName;
            List<MapItem> listMapItem=null;
            if (this.Key != null && m_Canvas.DicUiClassMapItem.TryGetValue(this.Key, out listMapItem))
            {
                listMapItem.Remove(ContentItem);
                if (listMapItem.Count == 0)
                {
                    m_Canvas.DicUiClassMapItem.Remove(this.Key);
                }

                this.Key = key;
                ContentItem.Key = key;

                if (m_Canvas.DicUiClassMapItem.TryGetValue(key, out listMapItem))
                {
                    if (!listMapItem.Contains(ContentItem))
                    {
                        listMapItem.Add(ContentItem);
                    }
                }
                else
                {
                    listMapItem = new List<MapItem>();
                    listMapItem.Add(ContentItem);
                    m_Canvas.DicUiClassMapItem.Add(key, listMapItem);
                }

                // IndexID is reset only when the item moved from an existing key registration.
                IndexID = 0;

               
            }
            else
            {

                 // The old key has no registration (or there is no key yet), so the item is only
                 // registered under the new key.
                 this.Key = key;
                    ContentItem.Key = key;

                    if (m_Canvas.DicUiClassMapItem.TryGetValue(key, out listMapItem))
                    {
                        if (!listMapItem.Contains(ContentItem))
                        {
                            listMapItem.Add(ContentItem);
                        }
                    }
                    else
                    {
                        listMapItem = new List<MapItem>();
                        listMapItem.Add(ContentItem);
                        m_Canvas.DicUiClassMapItem.Add(key, listMapItem);
                    }
            }
        }

        /// <summary>
        /// 编辑绘制的图形
        /// </summary>
        /// <param name="sender"></param>
        public void OperatingCanvas(object sender)
        {
            // Enables editing on every MapItemPie child, including this one, and disables it on
            // other MapItem children; children that are neither are left alone, then this shape is
            // redrawn.
            for (int i = 0; ((MapCanvas)sender).Children.Count > i; i++)
            {
                if (((MapCanvas)sender).Children[i] is MapItemPie)
                {
                    ((MapRectangle)((MapCanvas)sender).Children[i]).IsCanEdit = true;
                }
                else if (((MapCanvas)sender).Children[i] is MapItem)
                {
                    ((MapItem)((MapCanvas)sender).Children[i]).IsCanEdit = false;
                }
            }
            ReDraw();
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="stream"></param>
        public override void SaveData(object sender, MemoryStream stream)
        {
            // Body layout: int type code with bit 0x08000000 set, int 0, int point count, then
            // each point's bytes scaled to the canvas's current ActualWidth/ActualHeight. Next
            // come int length plus binding-name bytes, the fill's ARGB bytes, MaxValue, MinValue
            // and ArceWidth as doubles, int length plus Description bytes, and int 12. The body is
            // built separately so its length can be written first as a long.
            MemoryStream memoryStream = new MemoryStream();
            int type = (int)m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType()) | 0x08000000;
            byte[] streamInfo = BitConverter.GetBytes(type);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);

            int result = 0;
            streamInfo = BitConverter.GetBytes(result);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);

            //绘制图元坐标总数
            int pointLength = Points.Count;
            streamInfo = BitConverter.GetBytes(pointLength);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);


            foreach (var pr in Points)
            {
                streamInfo = pr.GetBytes(m_Canvas.ActualWidth, m_Canvas.ActualHeight);
                memoryStream.Write(streamInfo, 0, streamInfo.Length);
            }
            //绑定属性的名称
            byte[] keyBytes = System.Text.Encoding.Default.GetBytes(m_BindingPropertyName);
            streamInfo = BitConverter.GetBytes(keyBytes.Length);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);
            memoryStream.Write(keyBytes, 0, keyBytes.Length);
            // The pie fill must be a SolidColorBrush for this cast; only its colour is stored.
            var color=((System.Windows.Media.SolidColorBrush)m_pie.Fill).Color;
            memoryStream.WriteByte(color.A);
            memoryStream.WriteByte(color.R);
            memoryStream.WriteByte(color.G);
            memoryStream.WriteByte(color.B);
            streamInfo = BitConverter.GetBytes(this.MaxValue);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);
            streamInfo = BitConverter.GetBytes(this.MinValue);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);
            streamInfo = BitConverter.GetBytes(this.ArceWidth);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);

            keyBytes = System.Text.Encoding.Default.GetBytes(this.Description);
            streamInfo = BitConverter.GetBytes(keyBytes.Length);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);
            memoryStream.Write(keyBytes, 0, keyBytes.Length);

            //剩余长度
            streamInfo = BitConverter.GetBytes(12);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);
            

            long datalength = memoryStream.ToArray().Length;
            streamInfo = BitConverter.GetBytes(datalength);
            stream.Write(streamInfo, 0, streamInfo.Length);

            stream.Write(memoryStream.ToArray(), 0, memoryStream.ToArray().Length);
        }

        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public override bool LoadData(byte[] bytes,bool isVersion = false)
        {
            // Expects the body as SaveData writes it, starting at the type code; the first two
            // ints are skipped, and each point takes 24 bytes.
            int pos = 0;

            //图形类型 预留位置
            pos += 4;
            //返回值 预留位置
            pos += 4;

            //图形坐标点；
            int pointLength = BitConverter.ToInt32(bytes, pos);
            pos += 4;
            for (int i = 0; i < pointLength; i++)
            {
                byte[] buffer = new byte[24];
                Array.Copy(bytes, pos , buffer, 0, 24);
                // Points are appended rather than replaced, so an item that already has points
                // keeps them.
                Points.Add(new PointInfo(this, buffer));
                pos += buffer.Length;
            }
            //绑定值的长度
            int keylength = BitConverter.ToInt32(bytes, pos);
            pos += 4;
            m_BindingPropertyName = System.Text.Encoding.Default.GetString(bytes, pos , keylength);
            pos+=keylength;

            // LineBrush, MaxValue, MinValue and ArceWidth are set through their setters, so
            // ArceWidth relays out and redraws the pie; Description goes straight to its field.
            System.Windows.Media.Color color = new System.Windows.Media.Color();
            color.A = bytes[pos++];
            color.R = bytes[pos++];
            color.G = bytes[pos++];
            color.B = bytes[pos++];
            this.LineBrush = new System.Windows.Media.SolidColorBrush(color);

            this.MaxValue = BitConverter.ToDouble(bytes, pos);
            pos += 8;
            this.MinValue = BitConverter.ToDouble(bytes, pos);
            pos += 8;
            this.ArceWidth = BitConverter.ToDouble(bytes, pos);
            pos += 8;
            keylength = BitConverter.ToInt32(bytes, pos);
            pos += 4;
            m_Description = System.Text.Encoding.Default.GetString(bytes, pos , keylength);
            pos += keylength;

            // With isVersion, the marker after Description decides whether stored points are
            // rescaled to the current canvas size; data from SaveData carries 12, so its points
            // are rescaled.
            if (isVersion)
            {
                //剩余流的长度；
                int remain = BitConverter.ToInt32(bytes, pos);

                if (remain <= 12)
                {
                    foreach (var pr in Points)
                    {
                        pr.FormatScalePoint(m_Canvas.ActualWidth, m_Canvas.ActualHeight);

                    }
                }
            }
            
            // m_isShow is set only after this ReDraw, so it affects later redraws, not this one.
            IsClosed = true;
            ReDraw();
            if (m_Canvas.Model == ShowModel.EditItemModel)
            {

                m_isShow = true;
            }
            return true;
        }
        #region IMouseAction 成员

        /// <summary>
        /// Delete removes the canvas's DeleItem, which OnMouseDown sets when drawing a new
        /// rectangle starts, and passes it to AddDeleteItem. For a pie it also removes the separate
        /// PiePiece child, then clears DeleItem.
        /// </summary>
        public new void KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //鼠标点击键盘Delete
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                m_Canvas.Children.Remove(m_Canvas.DeleItem);

                m_Canvas.AddDeleteItem(m_Canvas.DeleItem);
                //编辑状态图形先删除mapcanvas的动画画图对象
                if (m_Canvas.DeleItem is MapItemPie)
                {
                    m_Canvas.Children.Remove(((MapItemPie)m_Canvas.DeleItem).ContentItem);
                }

                m_Canvas.DeleItem = null;
            }
        } 
        #endregion
    }
}
