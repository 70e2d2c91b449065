/*
 * Draws a text label on a map canvas as an image item whose box size comes from the frame held in
 * the inherited frame list, stretching the formatted text to fill that box. Setting Text creates
 * the box from the measured text only when no frame exists yet, changing FontSize rebuilds it, and
 * SetSize grows or shrinks it by deltas. Position is persisted as a fraction of a reference size,
 * taken from the canvas at construction or from MapParent, so SaveData and LoadData must see
 * comparable reference sizes. The other font setters only store values, which appear after the
 * next ReDraw.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace WelneTro.MapCtrl
{
    public class MapCustomizeText : MapItemImage, IMouseAction
    {
        /// <summary>
        /// These sizes are the divisors in SaveData and the multipliers in LoadData that turn the
        /// absolute position into a fraction and back. A zero reference size gives infinite or NaN
        /// fractions.
        /// </summary>
        protected double m_ReferWidth;     //参考宽度
        protected double m_ReferHeight;    //参考高度
        /// <summary>
        /// 矢量附件
        /// </summary>
        public MapItem m_MapParent = null;
        string m_BindingPropertyName;
        /// <summary>
        /// 文本
        /// </summary>
        public string m_Text;
        private int m_FontSize;
        public string m_FontFamily;
        public bool m_FontThick;
        public bool m_FontItalic;
        public Brush m_FontColor;

        public MapCustomizeText(MapCanvas canvas) : base(canvas)
        {
            this.m_Canvas = canvas;
            m_FontSize = 9;
            m_FontColor = Brushes.Black;
            m_FontFamily = null;
            m_FontThick = false;
            m_FontItalic = false;
            m_ReferWidth = canvas.ActualWidth;
            m_ReferHeight = canvas.ActualHeight;
        }


        /// <summary>
        /// Assigning a parent replaces the reference size with the parent's Width and Height, so
        /// later saves store the position relative to the parent. Assigning null throws when its
        /// Width is read.
        /// </summary>
        new public MapItem MapParent
        {
            get
            {
                return m_MapParent;
            }
            set
            {
                m_MapParent = value;
                m_ReferWidth = m_MapParent.Width;
                m_ReferHeight = m_MapParent.Height;
            }
        }
        #region override function
        public new void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(sender, e);
        }

        public override void ReDraw()
        {
            DrawingContext drawingContext = this.RenderOpen();
            // A space is appended and WidthIncludingTrailingWhitespace is used below, so the
            // measured width includes it. The foreground is always replaced by FontColor, and
            // Verdana is replaced only when a font family is set.
            FormattedText formatterText = new FormattedText(m_Text + " ", new System.Globalization.CultureInfo("zh-Hans"), System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), m_FontSize, Brushes.Black);
            if (m_FontThick)
            {
                formatterText.SetFontWeight(FontWeights.Black);
            }
            else
            {
                formatterText.SetFontWeight(FontWeights.Normal);
            }
            if (m_FontItalic)
            {
                formatterText.SetFontStyle(FontStyles.Italic);
            }
            else
            {
                formatterText.SetFontStyle(FontStyles.Normal);
            }
            formatterText.SetForegroundBrush(this.FontColor);
            if (m_FontFamily != null)
            {
                formatterText.SetFontFamily(m_FontFamily);
            }
            // The inherited image is drawn first, then the text on top of it.
            DrawImage(drawingContext);
            // The scale factors stretch the measured text to the box: a box 100 wide with text 50
            // wide gives x = 2.
            Double x = m_dMaxGifWidth / formatterText.WidthIncludingTrailingWhitespace;
            Double y = m_dMaxGifHeight / formatterText.Height;
            ScaleTransform st = new ScaleTransform(x, y);
            drawingContext.PushTransform(st);
            // The position is divided by the scale because PushTransform also scales coordinates.
            // With x = 2, a point at X 40 is drawn at 20 and lands back at 40.
            drawingContext.DrawText(formatterText, new System.Windows.Point(this.GetPoint().X / x, this.GetPoint().Y / y));
            drawingContext.Close();
        }

        /// <summary>
        /// 设置宽高
        /// </summary>
        /// <param name="scanWidth">更改幅值</param>
        /// <param name="scanHeight">更改幅值</param>
        /// <param name="planningProportion">是否按比例增减</param>
        /// <param name="isReDraw"></param>
        /// <returns>返回当前设置成功后的宽、高对象</returns>
        public override Point SetSize(double scanWidth, double scanHeight, bool planningProportion = true, bool isReDraw = false)
        {
            m_IsChange = true;

            // In proportional mode both deltas become the larger one: (5, -3) becomes (5, 5) and
            // (-2, -8) becomes (-2, -2).
            if (planningProportion)
            {//按所占宽高比来缩放
                if (scanWidth > scanHeight)
                {
                    scanHeight = scanWidth;
                }
                else
                {
                    scanWidth = scanHeight;
                }
            }

            // A change that would make the width zero or negative is not applied. If the height
            // could still change, the height is reset to the box height and (0, 0) is returned
            // without redrawing.
            if (m_CurrentParseGifFrame.m_dShowWidth + scanWidth > 0)
            {
                m_CurrentParseGifFrame.m_dShowWidth += scanWidth;
            }
            else
            {
                if (m_CurrentParseGifFrame.m_dShowHeight + scanHeight > 0)
                {
                    m_CurrentParseGifFrame.m_dShowHeight = m_dMaxGifHeight;
                    return new Point(0, 0);
                }
            }

            // The same guard applies to the height: the width is reset to the box width and (0, 0)
            // is returned.
            if (m_CurrentParseGifFrame.m_dShowHeight + scanHeight > 0)
            {
                m_CurrentParseGifFrame.m_dShowHeight += scanHeight;
            }
            else
            {
                if (m_CurrentParseGifFrame.m_dShowWidth + scanWidth > 0)
                {
                    m_CurrentParseGifFrame.m_dShowWidth = m_dMaxGifWidth;
                    return new Point(0, 0);
                }
            }
            // The adjusted frame size becomes the box that ReDraw stretches the text into. The
            // returned point reports the deltas after the proportional adjustment.
            m_dMaxGifWidth = m_CurrentParseGifFrame.m_dShowWidth;
            m_dMaxGifHeight = m_CurrentParseGifFrame.m_dShowHeight;
            ReDraw();
            return new Point(scanWidth, scanHeight);
        }

        #endregion

        #region 标题属性
        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;

                // Only the first text measures the box; later texts keep the existing frame size
                // and ReDraw stretches them to it. The frame starts at the current position.
                if (m_FrameList.Count == 0)
                {
                    FormattedText formatterText = new FormattedText(m_Text, new System.Globalization.CultureInfo("zh-Hans"), System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), m_FontSize, Brushes.Black);
                    m_dMaxGifWidth = formatterText.Width;
                    m_dMaxGifHeight = formatterText.Height;
                    m_CurrentParseGifFrame = new FrameInfo();
                    m_CurrentParseGifFrame.m_dShowLeft = this.GetPoint().X;
                    m_CurrentParseGifFrame.m_dShowTop = this.GetPoint().Y;
                    m_CurrentParseGifFrame.m_dShowWidth = formatterText.Width;
                    m_CurrentParseGifFrame.m_dShowHeight = formatterText.Height;
                    m_FrameList.Add(m_CurrentParseGifFrame);
                }

                // A null text is stored, but no redraw happens.
                if (m_Text != null)
                {
                    this.ReDraw();
                }
            }
        }
        public int FontSize
        {
            get
            {
                return m_FontSize;
            }
            set
            {
                // Setting the same size does nothing. A new size discards all frames and measures
                // a fresh box from the current text at that size. ReDraw runs before m_FontSize is
                // stored, but the new box still sets the drawn size.
                if (value != m_FontSize)
                {
                    this.m_FrameList.Clear();
                    FormattedText formatterText = new FormattedText(m_Text, new System.Globalization.CultureInfo("zh-Hans"), System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), value, Brushes.Black);
                    m_dMaxGifWidth = formatterText.Width;
                    m_dMaxGifHeight = formatterText.Height;
                    m_CurrentParseGifFrame = new FrameInfo();
                    m_CurrentParseGifFrame.m_dShowLeft = this.GetPoint().X;
                    m_CurrentParseGifFrame.m_dShowTop = this.GetPoint().Y;
                    m_CurrentParseGifFrame.m_dShowWidth = formatterText.Width;
                    m_CurrentParseGifFrame.m_dShowHeight = formatterText.Height;
                    m_FrameList.Add(m_CurrentParseGifFrame);
                    ReDraw();
                }
                m_FontSize = value;
            }
        }
        public string FontFamily
        {
            get
            {
                return m_FontFamily;
            }
            set
            {
                // The value takes effect at the next ReDraw; like FontThick, FontItalic and
                // FontColor, this setter does not redraw.
                m_FontFamily = value;
            }
        }
        public bool FontThick
        {
            get
            {
                return m_FontThick;
            }
            set
            {
                m_FontThick = value;
            }
        }
        public bool FontItalic
        {
            get
            {
                return m_FontItalic;
            }
            set
            {
                m_FontItalic = value;
            }
        }
        public Brush FontColor
        {
            get
            {
                return m_FontColor;
            }
            set
            {
                m_FontColor = value;
            }
        }
        #endregion

        #region IMouseAction 成员
        /// <summary>
        /// 对象本身的显示对象如果对象不是由多个对象和组成，只需要返回本身
        /// </summary>
        /// <returns></returns>
        public override Visual GetShowObject()
        {
            return this;
        }

        public IMouseAction Clone()
        {
            // Returns a new empty label on the same canvas; text, font settings and size are not
            // copied.
            return new MapCustomizeText(this.m_Canvas);
        }

        public override void SaveData(object sender, System.IO.MemoryStream stream)
        {
            // The body is built in a separate stream so that its length can be written first as an
            // 8-byte long, followed by the body itself.
            MemoryStream ms = new MemoryStream();
            // The body opens with the type code from the canvas's item manager, with bit
            // 0x08000000 set; LoadData skips these four bytes.
            int modelType = (int)this.m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType()) | 0x08000000;
            byte[] modelByte = BitConverter.GetBytes(modelType);
            ms.Write(modelByte, 0, modelByte.Length);
            // Each string is written as a 4-byte length followed by its Encoding.Default bytes.
            // Encoding.GetBytes throws on null, so m_Text and m_FontFamily must both be set before
            // saving.
            byte[] str = Encoding.Default.GetBytes(m_Text);
            modelByte = BitConverter.GetBytes(str.Length);
            ms.Write(modelByte, 0, modelByte.Length);
            ms.Write(str, 0, str.Length);
            modelByte = BitConverter.GetBytes(m_FontSize);
            ms.Write(modelByte, 0, modelByte.Length);
            // The color is saved as A, R, G, B bytes; the cast throws unless FontColor is a
            // SolidColorBrush.
            ms.WriteByte(((SolidColorBrush)(m_FontColor)).Color.A);
            ms.WriteByte(((SolidColorBrush)(m_FontColor)).Color.R);
            ms.WriteByte(((SolidColorBrush)(m_FontColor)).Color.G);
            ms.WriteByte(((SolidColorBrush)(m_FontColor)).Color.B);
            str = Encoding.Default.GetBytes(m_FontFamily);
            modelByte = BitConverter.GetBytes(str.Length);
            ms.Write(modelByte, 0, modelByte.Length);
            ms.Write(str, 0, str.Length);
            // BitConverter writes each bool as one byte and each double as eight.
            modelByte = BitConverter.GetBytes(m_FontThick);
            ms.Write(modelByte, 0, modelByte.Length);
            modelByte = BitConverter.GetBytes(m_FontItalic);
            ms.Write(modelByte, 0, modelByte.Length);
            modelByte = BitConverter.GetBytes(m_dMaxGifWidth);
            ms.Write(modelByte, 0, modelByte.Length);
            modelByte = BitConverter.GetBytes(m_dMaxGifHeight);
            ms.Write(modelByte, 0, modelByte.Length);
            Point point = GetPoint();
            // The position is stored as a fraction of the reference size: X 300 with a reference
            // width of 600 is written as 0.5.
            modelByte = BitConverter.GetBytes(point.X / m_ReferWidth);
            ms.Write(modelByte, 0, modelByte.Length);
            modelByte = BitConverter.GetBytes(GetPoint().Y / m_ReferHeight);
            ms.Write(modelByte, 0, modelByte.Length);
            modelByte = BitConverter.GetBytes(ms.Length);
            stream.Write(modelByte, 0, modelByte.Length);
            stream.Write(ms.ToArray(), 0, (int)ms.Length);
        }

        public override bool LoadData(byte[] bytes, bool isVersion = false)
        {
            // Expects the body written by SaveData without its 8-byte length prefix; the first
            // four bytes, the type code, are skipped.
            int index = 0;
            index += sizeof(Int32);
            int strLength = BitConverter.ToInt32(bytes, index);
            index += sizeof(Int32);
            m_Text = Encoding.Default.GetString(bytes, index, strLength);
            index += strLength;
            m_FontSize = BitConverter.ToInt32(bytes, index);
            index += sizeof(Int32);
            byte a = bytes[index++];
            byte r = bytes[index++];
            byte g = bytes[index++];
            byte b = bytes[index++];
            m_FontColor = new SolidColorBrush(new System.Windows.Media.Color() { A = a, R = r, G = g, B = b });
            strLength = BitConverter.ToInt32(bytes, index);
            index += sizeof(Int32);
            m_FontFamily = Encoding.Default.GetString(bytes, index, strLength);
            index += strLength;
            m_FontThick = BitConverter.ToBoolean(bytes, index);
            index += sizeof(Boolean);
            m_FontItalic = BitConverter.ToBoolean(bytes, index);
            index += sizeof(Boolean);
            m_dMaxGifWidth = BitConverter.ToDouble(bytes, index);
            index += sizeof(Double);
            m_dMaxGifHeight = BitConverter.ToDouble(bytes, index);
            index += sizeof(Double);
            double x = BitConverter.ToDouble(bytes, index);
            index += sizeof(Double);
            double y = BitConverter.ToDouble(bytes, index);
            index += sizeof(Double);
            // The frame is appended without clearing the list, sized to the saved box and placed
            // at the saved fractions times the current reference size. A fraction of 0.5 with a
            // reference width of 800 restores X 400.
            m_CurrentParseGifFrame = new FrameInfo();
            m_CurrentParseGifFrame.m_dShowWidth = m_dMaxGifWidth;
            m_CurrentParseGifFrame.m_dShowHeight = m_dMaxGifHeight;
            m_CurrentParseGifFrame.m_dShowLeft = x * m_ReferWidth;
            m_CurrentParseGifFrame.m_dShowTop = y * m_ReferHeight;
            m_FrameList.Add(m_CurrentParseGifFrame);
            ReDraw();
            SetPoint(new System.Windows.Point(m_CurrentParseGifFrame.m_dShowLeft, m_CurrentParseGifFrame.m_dShowTop), true);
            // The method only ever returns true; a short or malformed array throws from
            // BitConverter or Encoding instead.
            return true;
        }
        #endregion
    }
}
