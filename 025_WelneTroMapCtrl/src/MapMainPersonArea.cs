/*
 * A map image item that owns an optional MapPersonArea and nests that area's data inside its own
 * binary record. SetData forwards incoming person data to the area. RemoveAllChild takes the
 * area's person items and their text cells off the canvas. SaveData writes an 8-byte total length,
 * a 4-byte type code, the base image data, and then either the area's data or an 8-byte zero.
 * LoadData reads the same layout but starts at the type code, so it expects the bytes after that
 * length prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Ink;
using WelneTro.FlashControl;
using System.IO;

namespace WelneTro.MapCtrl
{
    public class MapMainPersonArea : MapItemImage, IMouseAction
    {
        /// <summary>
        /// Null until set through PersonArea or built by LoadData; each method here checks it for
        /// null before use.
        /// </summary>
        private MapPersonArea m_personArea;

        public MapMainPersonArea(MapCanvas canvas)
            : base(canvas)
        {
        }

        public MapPersonArea PersonArea { get { return m_personArea; } set { m_personArea = value; } }

        public IMouseAction Clone()
        {

            MapMainPersonArea machine = new MapMainPersonArea(m_Canvas);

            return machine;

        }


        public override Visual GetShowObject()
        {
            return this;
        }

        /// <summary>
        /// 当父容器接收设备人员州数据的调用，转发给本机器的区域传递在给本机器的治安区。
        /// </summary>
        /// <param name="obj">数据包。包括设备编号，人员州</param>
        public void SetData(object obj)
        {
            if (m_personArea != null)
            {
                m_personArea.AddPersonItem(obj);

            }
        }
        /// <summary>
        /// 删除该实例下的创建的子项
        /// </summary>
        public void RemoveAllChild()
        {
            if (m_personArea != null)
            {
                // Items are only removed from the canvas children; the area's item list and each
                // item's text dictionary are left unchanged.
                foreach (MapPersonItem mItem in m_personArea.ListMapPersonItem)
                {
                    m_Canvas.Children.Remove(mItem);
                    foreach (KeyValuePair<string, MapCustomizeText> pair in mItem.DicPropTextCell)
                    {

                        m_Canvas.Children.Remove(pair.Value);
                    }
                }
            }
        }



        public override bool LoadData(byte[] bytes, bool isVersion = false)
        {
            int index = 0;
            index += 4;//类型
            long dataLength = BitConverter.ToInt64(bytes, index);
            // Each length must fit in what remains after its own 8-byte field. Example: for a
            // 100-byte buffer, the first length is read at index 4 and must be at most 100 − (4 +
            // 8) = 88, otherwise loading stops with false.
            if (dataLength < 0 || dataLength > bytes.Length - (index + 8))
            {
                return false;
            }
            byte[] selfData = new byte[dataLength];
            index += 8; //数据长度
            Array.Copy(bytes, index, selfData, 0, selfData.Length);
            base.LoadData(selfData, isVersion);
            index += selfData.Length;//数据
            dataLength = BitConverter.ToInt64(bytes, index);
            if (dataLength < 0 || dataLength > bytes.Length - (index + 8))
            {
                return false;
            }
            byte[] personData = new byte[dataLength];
            index += 8;
            Array.Copy(bytes, index, personData, 0, personData.Length);
            // A zero-length block, as written by SaveData when there is no area, leaves
            // m_personArea as it was instead of building a new area.
            if (dataLength != 0)
            {
                m_personArea = new MapPersonArea(m_Canvas, this);
                m_personArea.LoadData(personData, isVersion);
                index += personData.Length;//数据
            }
            return true;
        }

        /// <summary>
        /// 1.获得图元的类型常量的字符 
        /// 2.图元数据长度
        /// 2.本体图元的数据
        /// 3.告诉子图元长度
        /// 5.取得子单元数据
        /// </summary>
        public override void SaveData(object sender, MemoryStream stream)
        {
            MemoryStream ms = new MemoryStream();
            // The show model registered for this type is combined by bitwise OR with a fixed
            // constant to form the type code.
            int _sType = (int)m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType()) | 134217728;

            byte[] data = BitConverter.GetBytes(_sType);
            ms.Write(data, 0, data.Length);

            MemoryStream ms1 = new MemoryStream();

            base.SaveData(sender, ms1);

            data = ms1.ToArray();
            ms.Write(data, 0, data.Length);

            if (m_personArea != null)
            {
                MemoryStream ms2 = new MemoryStream();

                m_personArea.SaveData(sender, ms2);
                data = ms2.ToArray();
                ms.Write(data, 0, data.Length);

            }
            else
            {
                // With no area, an 8-byte zero stands in for the person block so the reader sees a
                // zero length.
                long refdata = 0;
                data = BitConverter.GetBytes(refdata);
                ms.Write(data, 0, data.Length);
            }
            // ms.Length is a long, so the prefix is 8 bytes and counts the type, base and person
            // data that follow.
            data = BitConverter.GetBytes(ms.Length);

            stream.Write(data, 0, data.Length);
            stream.Write(ms.ToArray(), 0, ms.ToArray().Length);
        }
    }
}
