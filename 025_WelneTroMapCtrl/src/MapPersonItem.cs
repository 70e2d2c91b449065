/*
 * Represents a person on the map as an image item with text labels keyed by property name.
 * ShowItem fills each label by reflecting the same-named property of a data object. Moving or
 * resizing the item repositions the labels through stored per-name ratios, which LoadData computes
 * from each label's loaded position. SaveData and LoadData round-trip the background image and the
 * labels as one length-prefixed record, and each label serialises its own data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 人员项：一张背景图和按属性名绑定的标签，标签的位置按背景图大小的比例保存。
    /// </summary>
    public class MapPersonItem : MapItemImage, IMouseAction
    {
        /// <summary>
        /// Keyed by the bound property name; the same key indexes m_LabelRatio, so the two maps
        /// must be changed together.
        /// </summary>
        private Dictionary<string, MapCustomizeText> m_DicPropTextCell = new Dictionary<string, MapCustomizeText>();
        // 标签左上角相对于人员项的位置（占宽、高的比例）
        private Dictionary<string, Point> m_LabelRatio = new Dictionary<string, Point>();
        private byte[] m_BackGroundImageBytes;

        public MapPersonItem(MapCanvas canvas)
            : base(canvas)
        {
        }

        /// <summary>
        /// 所在的人员区域
        /// </summary>
        public MapPersonArea PersonArea { get; set; }

        /// <summary>
        /// 显示的数据对象
        /// </summary>
        public object ObjectData { get; set; }

        /// <summary>
        /// 绑定属性名 => 标签
        /// </summary>
        public Dictionary<string, MapCustomizeText> DicPropTextCell
        {
            get { return m_DicPropTextCell; }
        }

        /// <summary>
        /// 背景图数据，设置时加载图片
        /// </summary>
        public byte[] BackGroundImageBytes
        {
            get { return m_BackGroundImageBytes; }
            set
            {
                m_BackGroundImageBytes = value;
                // Old frames are dropped first; data of 3 bytes or fewer leaves the item without
                // an image, and the item is marked changed either way.
                m_FrameList.Clear();
                if (value != null && value.Length > 3)
                {
                    BytesToImage(value);
                }
                IsChange = true;
            }
        }

        /// <summary>
        /// 添加标签，属性已绑定时返回 false
        /// </summary>
        public bool AddPropTextCell(string bindingProName, MapCustomizeText text)
        {
            // Null names and names that are already bound are refused; the label gets no position
            // ratio here, so PlaceLabels does not move it.
            if (bindingProName == null || m_DicPropTextCell.ContainsKey(bindingProName))
            {
                return false;
            }
            text.MapParent = this;
            m_DicPropTextCell.Add(bindingProName, text);
            IsChange = true;
            return true;
        }

        /// <summary>
        /// 把标签改绑到另一个属性
        /// </summary>
        public void ChanagePropTextCell(string bindingProName, MapCustomizeText text)
        {
            // Finds the label's current name by reference, so it can be removed from both maps
            // before being re-added under the new name.
            string oldKey = null;
            foreach (KeyValuePair<string, MapCustomizeText> pair in m_DicPropTextCell)
            {
                if (pair.Value == text)
                {
                    oldKey = pair.Key;
                    break;
                }
            }
            if (oldKey != null)
            {
                m_DicPropTextCell.Remove(oldKey);
                m_LabelRatio.Remove(oldKey);
            }
            // Any label already bound to the new name is replaced; the moved label is placed by
            // PlaceLabels only if a ratio already exists under that name.
            m_DicPropTextCell.Remove(bindingProName);
            text.MapParent = this;
            m_DicPropTextCell.Add(bindingProName, text);
            IsChange = true;
        }

        /// <summary>
        /// 重绘背景和标签
        /// </summary>
        public void Show()
        {
            ReDraw();
            foreach (MapCustomizeText text in m_DicPropTextCell.Values)
            {
                text.ReDraw();
            }
        }

        /// <summary>
        /// 用对象同名属性的值填写各标签
        /// </summary>
        public void ShowItem(object obj)
        {
            ObjectData = obj;
            // ObjectData is recorded even when it is null, and a null object leaves the labels'
            // text unchanged.
            if (obj == null)
            {
                return;
            }
            foreach (KeyValuePair<string, MapCustomizeText> pair in m_DicPropTextCell)
            {
                // Property names are matched exactly against the object's public properties;
                // missing ones are skipped, and null values show as empty text.
                PropertyInfo property = obj.GetType().GetProperty(pair.Key);
                if (property == null)
                {
                    continue;
                }
                object value = property.GetValue(obj, null);
                pair.Value.Text = value == null ? "" : value.ToString();
                pair.Value.ReDraw();
            }
        }

        public override void SetPoint(Point pt, bool bReDraw = false)
        {
            base.SetPoint(pt, bReDraw);
            // The labels follow after the base has moved the item, because PlaceLabels reads the
            // new position from GetPoint.
            PlaceLabels(bReDraw);
        }

        public override void SetSize(Size size, bool bReDraw = false)
        {
            base.SetSize(size, bReDraw);
            PlaceLabels(bReDraw);
        }

        private void PlaceLabels(bool bReDraw)
        {
            if (m_DicPropTextCell == null)
            {
                return;
            }
            Point pt = GetPoint();
            foreach (KeyValuePair<string, MapCustomizeText> pair in m_DicPropTextCell)
            {
                Point ratio;
                if (m_LabelRatio.TryGetValue(pair.Key, out ratio))
                {
                    // Each label sits at the item's top-left plus its ratio times the current
                    // size: an item at x 100 with width 80 and ratio 0.25 puts the label at x 120.
                    pair.Value.SetPoint(new Point(pt.X + ratio.X * Width, pt.Y + ratio.Y * Height), bReDraw);
                }
            }
        }

        public new IMouseAction Clone()
        {
            return new MapPersonItem(m_Canvas);
        }

        /// <summary>
        /// 类型，背景图长度和数据，标签数，每个标签的属性名和标签数据；前加 8 字节长度。
        /// </summary>
        public override void SaveData(object sender, MemoryStream stream)
        {
            MemoryStream ms = new MemoryStream();
            // The type code comes from the canvas's item manager for this class, with a fixed bit
            // set.
            int type = (int)m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType()) | 0x08000000;
            byte[] data = BitConverter.GetBytes(type);
            ms.Write(data, 0, data.Length);

            // A missing image is saved with length 0, which LoadData reads back as an empty array.
            byte[] image = m_BackGroundImageBytes ?? new byte[0];
            data = BitConverter.GetBytes(image.Length);
            ms.Write(data, 0, data.Length);
            ms.Write(image, 0, image.Length);

            data = BitConverter.GetBytes(m_DicPropTextCell.Count);
            ms.Write(data, 0, data.Length);
            foreach (KeyValuePair<string, MapCustomizeText> pair in m_DicPropTextCell)
            {
                byte[] name = Encoding.Default.GetBytes(pair.Key);
                data = BitConverter.GetBytes(name.Length);
                ms.Write(data, 0, data.Length);
                ms.Write(name, 0, name.Length);
                pair.Value.SaveData(sender, ms);
            }

            // The whole record is prefixed with its length as an 8-byte value, since ms.Length is
            // a long.
            data = BitConverter.GetBytes(ms.Length);
            stream.Write(data, 0, data.Length);
            stream.Write(ms.ToArray(), 0, (int)ms.Length);
        }

        public override bool LoadData(byte[] bytes, bool isVersion = false)
        {
            // Starts at 4 to skip the type code; the rest follows the order that SaveData writes
            // after its length prefix.
            int index = 4;
            int imageLength = BitConverter.ToInt32(bytes, index);
            index += 4;
            byte[] image = new byte[imageLength];
            Array.Copy(bytes, index, image, 0, imageLength);
            index += imageLength;
            // Set through the property so the image gets loaded; the IsChange flag this sets is
            // cleared at the end.
            BackGroundImageBytes = image;

            m_DicPropTextCell.Clear();
            m_LabelRatio.Clear();
            int count = BitConverter.ToInt32(bytes, index);
            index += 4;
            for (int i = 0; i < count; i++)
            {
                int nameLength = BitConverter.ToInt32(bytes, index);
                index += 4;
                string name = Encoding.Default.GetString(bytes, index, nameLength);
                index += nameLength;
                // Each label's data is read as an 8-byte length followed by that many bytes, and
                // is handed to a new label.
                long textLength = BitConverter.ToInt64(bytes, index);
                index += 8;
                byte[] textBytes = new byte[textLength];
                Array.Copy(bytes, index, textBytes, 0, textBytes.Length);
                index += textBytes.Length;

                MapCustomizeText text = new MapCustomizeText(m_Canvas);
                text.MapParent = this;
                text.LoadData(textBytes, isVersion);
                m_DicPropTextCell.Add(name, text);
                Point pt = text.GetPoint();
                // The ratio is the label's loaded position divided by the item size, or 0 when
                // that size is 0, which avoids dividing by zero.
                m_LabelRatio.Add(name, new Point(Width == 0 ? 0 : pt.X / Width, Height == 0 ? 0 : pt.Y / Height));
            }
            IsChange = false;
            return true;
        }
    }
}
