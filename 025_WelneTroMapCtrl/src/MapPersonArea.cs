/*
 * Lays out person items in a grid of RowCount by ColumnCount equal cells inside a rectangle area,
 * cloning each new item from a default template item through its saved bytes. Any change to the
 * item list removes every drawn item and its text cells from the canvas, then draws each listed
 * item again at the cell given by its list index. SaveData writes a block prefixed with an 8-byte
 * length, holding the type word, the row, column and maximum counts, the template item's data and
 * the base rectangle's data. LoadData reads that block after its length prefix, in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelneTro.MapCtrl;
using System.Windows;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Media;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 人员地图区域
    /// </summary>
    public class MapPersonArea : MapRectangle, IMouseAction
    {
        /// <summary>
        /// Newest item sits at index 0, and the index decides the grid cell.
        /// </summary>
        private ObservableCollection<MapPersonItem> m_listMapPersonItem = new ObservableCollection<MapPersonItem>();

        /// <summary>
        /// 人员项集合
        /// </summary>
        public ObservableCollection<MapPersonItem> ListMapPersonItem
        {
            get { return m_listMapPersonItem; }
        }

        private ShowDirction m_ShowDirction;

        /// <summary>
        /// 默认人员项
        /// </summary>
        private MapPersonItem m_defaultPersonItem;
        private MapMainPersonArea m_MainParent;
        /// <summary>
        /// Raw bytes last given to LoadData, kept as received.
        /// </summary>
        private byte[] m_OriginalData;
        /// <summary>
        /// Items this area has put on the canvas, so they can be taken off even after they leave
        /// the list.
        /// </summary>
        private List<MapPersonItem> m_drawnItems = new List<MapPersonItem>();
        public MapMainPersonArea MainParent
        {
            get { return m_MainParent; }
            set 
            {
                // Setting the main parent also copies its width and height as the reference size.
                m_MainParent = value;
                m_ReferWidth = m_MainParent.Width;
                m_ReferHeight = m_MainParent.Height;
            }
        }

        /// <summary>
        /// Divisor for both the cell width and the split of an index into row and column, so it
        /// must be at least 1.
        /// </summary>
        int m_ColumnCount = 1;
        public int ColumnCount
        {
            get { return m_ColumnCount; }
            set { m_ColumnCount = value; }
        }

        /// <summary>
        /// Divides the area height in CalculateItem and must be at least 1.
        /// </summary>
        int m_RowCount = 1;
        public int RowCount
        {
            get { return m_RowCount; }
            set { m_RowCount = value; }
        }

        public MapPersonItem DefaultPersonItem
        {
            get { return m_defaultPersonItem; }
            set { m_defaultPersonItem = value; }
        }

        /// <summary>
        /// AddPersonItem trims the list down to this many items.
        /// </summary>
        int m_MaxShowCount = 1;
        /// <summary>
        /// 最大显示数量
        /// </summary>
        public int MaxShowCount
        {
            get { return m_MaxShowCount; }
            set { m_MaxShowCount = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="parent"></param>
        public MapPersonArea(MapCanvas canvas, MapMainPersonArea parent)
            : base(canvas)
        {
            // Subscribes before anything else, so every later change to the list triggers a full
            // redraw.
            m_listMapPersonItem.CollectionChanged += new NotifyCollectionChangedEventHandler(m_listMapPersonItem_CollectionChanged);
            m_MainParent = parent;
            // The reference size comes from the main parent when one is given, otherwise from the
            // canvas's current size.
            if (m_MainParent != null)
            {
                m_ReferWidth = m_MainParent.Width;
                m_ReferHeight = m_MainParent.Height;
            }
            else
            {
                m_ReferWidth = canvas.ActualWidth;
                m_ReferHeight = canvas.ActualHeight;
            }
        }

       
        // 清除所有的单个区域
        private void ClearAreaAll(System.Collections.IList items)
        {
            // Returns on null, which is what OldItems holds for an Add; otherwise takes each
            // item's text cells and then the item itself off the canvas.
            if (items == null) return;
            foreach (MapPersonItem item in items)
            {
                foreach (KeyValuePair<string, MapCustomizeText> itemtext in item.DicPropTextCell)
                {
                    m_Canvas.Children.Remove(itemtext.Value);
                }

                m_Canvas.Children.Remove(item);
            }
        }

        /// <summary>
        /// Clears the listed, the drawn and, on Remove, the removed items, then draws every listed
        /// item again, so positions always follow the current indices. One AddPersonItem call can
        /// redraw twice: once for the insert and once for each trim.
        /// </summary>
        void m_listMapPersonItem_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            
            // 清除所有的单个区域
            ClearAreaAll(m_listMapPersonItem);
            ClearAreaAll(m_drawnItems);
            m_drawnItems.Clear();
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                ClearAreaAll(e.OldItems);
            }
            
           
            foreach (MapPersonItem item in m_listMapPersonItem)
            {
               
                DrawItem(item);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="canvas"></param>
        public MapPersonArea(MapCanvas canvas)
            : base(canvas)
        {
            m_listMapPersonItem.CollectionChanged += new NotifyCollectionChangedEventHandler(m_listMapPersonItem_CollectionChanged);
            m_ReferWidth = canvas.ActualWidth;
            m_ReferHeight = canvas.ActualHeight;
        }

        /// <summary>
        /// 添加人员项
        /// </summary>
        public MapPersonItem AddPersonItem(object obj)
        {
            // Returns null when no template item has been set.
            if (m_defaultPersonItem != null)
            {
                MemoryStream stream = new MemoryStream();
                // The template's saved data begins with an 8-byte length, followed by a block of
                // that many bytes; only that block is copied out and passed to LoadData.
                m_defaultPersonItem.SaveData(null, stream);


                MapPersonItem item = new MapPersonItem(m_Canvas);
                item.PersonArea = this;
                byte[] itembytes = stream.ToArray();
                Int64 size1 = BitConverter.ToInt64(itembytes, 0);
                byte[] itembytes1 = new byte[size1];
                System.Array.Copy(itembytes, 8, itembytes1, 0, itembytes1.Length);
                item.LoadData(itembytes1);
                // Binds the caller's object to the new item.
                item.ShowItem(obj);

                // 根据显示数据进行布局

                ReDraw();
                // Insertion at 0 puts the newest item in the top-left cell and shifts older ones
                // one cell on.
                m_listMapPersonItem.Insert(0, item);

                // 判断当前图片数据量是否超出最大上限
                while (m_listMapPersonItem.Count > m_MaxShowCount)
                {
                    // Drops the oldest item from the end; with MaxShowCount 4 and four items, an
                    // insert makes five and this removes the fifth.
                    m_listMapPersonItem.RemoveAt(m_listMapPersonItem.Count - 1);
                }

                return item;
            }

            return null;
        }

        /// <summary>
        /// Reloads the template into an item that already exists (with isVersion true), shows it,
        /// binds its ObjectData, adds it and its text cells to the canvas and records it as drawn,
        /// then places it in its cell. MainParent must be set, since its point is read.
        /// </summary>
        private void DrawItem( MapPersonItem personitem)
        {
            MemoryStream stream = new MemoryStream();
            m_defaultPersonItem.SaveData(null, stream);

            personitem.PersonArea = this;
            byte[] itembytes = stream.ToArray();
            Int64 size1 = BitConverter.ToInt64(itembytes, 0);
            byte[] itembytes1 = new byte[size1];
            System.Array.Copy(itembytes, 8, itembytes1, 0, itembytes1.Length);
            personitem.LoadData(itembytes1,true);
            personitem.Show();
            personitem.ShowItem(personitem.ObjectData);
            
            m_Canvas.Children.Add(personitem);
            m_drawnItems.Add(personitem);
            foreach (KeyValuePair<string, MapCustomizeText> itemtext in personitem.DicPropTextCell)
            {
                m_Canvas.Children.Add(itemtext.Value);
            }

            // The list index gives the cell: row is index divided by ColumnCount, column is the
            // remainder; index 5 with 3 columns gives row 1, column 2.
            int index = m_listMapPersonItem.IndexOf(personitem);
            int x = 0;
            int y = Math.DivRem(index, m_ColumnCount, out x);

            Size itemSize = CalculateItem();

            // Canvas position is this area's point, plus the main parent's point, plus the cell
            // offset. An area at (10,20), a parent at (100,50), a 40 by 30 cell and column 2, row
            // 1 give (190,100).
            Point areapoint = this.GetPoint();
            Point parentpoint = m_MainParent.GetPoint();
            Point itempoint = new Point(areapoint.X + parentpoint.X + itemSize.Width * x,
                areapoint.Y + parentpoint.Y + itemSize.Height * y);

            personitem.SetSize(itemSize, true);
            personitem.SetPoint(itempoint, true);
        }

        // 计算区域大小
        private Size CalculateItem()
        {
            // Splits the area evenly; a width of 120 and height of 90 with 3 columns and 2 rows
            // gives 40 by 45 cells.
            return new Size()
            {
                Width = Width /m_ColumnCount,
                Height = Height /m_RowCount
            };
        }

        public override System.Windows.Media.Visual GetShowObject()
        {
            return this;
        }

        #region IMouseAction 成员

        /// <summary>
        /// The new area shares the canvas and main parent but gets no items, template or counts.
        /// </summary>
        public IMouseAction Clone()
        {
            return new MapPersonArea(m_Canvas, m_MainParent);
        }

        #endregion

        public override void DrawRectangle(PointInfo startPointInfo, PointInfo endPointInfo)
        {
            base.DrawRectangle(startPointInfo, endPointInfo);
          
        }


        public override void ReDraw()
        {
            base.ReDraw();
        }


        // 保存数据方法
        public override void SaveData(object sender, MemoryStream stream)
        {
            MemoryStream tempstream = new MemoryStream();

            // 保存地图Item类型
            int showModel = (int)m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType()) | 0x08000000;
            // The type word is the show model number with bit 0x08000000 set; LoadData skips these
            // 4 bytes.
            byte[] showmodelbytes = BitConverter.GetBytes(showModel);
            tempstream.Write(showmodelbytes, 0, showmodelbytes.Length);

            #region 保存项目数据

            // 保存行数量
            showmodelbytes = BitConverter.GetBytes(m_RowCount);
            // Row, column and maximum counts follow as 4-byte integers, in the order LoadData
            // reads them.
            tempstream.Write(showmodelbytes, 0, showmodelbytes.Length);

            // 保存列数量
            showmodelbytes = BitConverter.GetBytes(m_ColumnCount);
            tempstream.Write(showmodelbytes, 0, showmodelbytes.Length);

            // 保存最大的数量
            showmodelbytes = BitConverter.GetBytes(m_MaxShowCount);
            tempstream.Write(showmodelbytes, 0, showmodelbytes.Length);

            // 获的标配Item的数据
            MemoryStream itemstream = new MemoryStream();
            // The template's own data, including its 8-byte length prefix, is written as it is.
            m_defaultPersonItem.SaveData(sender, itemstream);
            byte[] itembytes = itemstream.ToArray();
            tempstream.Write(itembytes, 0, itembytes.Length);


            MemoryStream areastream = new MemoryStream();
            // The base rectangle's data comes last; LoadData expects it to start with an 8-byte
            // length too.
            base.SaveData(sender, areastream);
            itembytes = areastream.ToArray();
            tempstream.Write(itembytes, 0, itembytes.Length);
            #endregion

            // 保存数据长度
            Int64 len = tempstream.Length;
            // The whole block is prefixed with its length as an Int64, which is the prefix
            // AddPersonItem and DrawItem strip off.
            showmodelbytes = BitConverter.GetBytes(len);
            stream.Write(showmodelbytes, 0, showmodelbytes.Length);
            // 写入流
            stream.Write(tempstream.ToArray(), 0, tempstream.ToArray().Length);
        }

        public override bool LoadData(byte[] bytes, bool isVersion = false)
        {
            // The bytes start at the type word, with the outer length prefix already removed.
            m_OriginalData = bytes;
            int length = 0;
            length += 4;       // 显示类型字节数

            #region 读取普通信息

            // 读取行数量
            m_RowCount = BitConverter.ToInt32(bytes, length);
            length += 4;
            // 读取列数量
            m_ColumnCount = BitConverter.ToInt32(bytes, length);
            length += 4;
            // 读取最大数量
            m_MaxShowCount = BitConverter.ToInt32(bytes, length);
            length += 4;
            #endregion


            // 读取默认Item
            m_defaultPersonItem = new MapPersonItem(m_Canvas);
            // A fresh template replaces the old one before any check, so a false return leaves an
            // empty template.
            if (bytes.Length - length < 8) return false;
            Int64 size = BitConverter.ToInt64(bytes, length);
            length += 8;
            // Rejects a negative size or one larger than the bytes that remain, before anything is
            // allocated.
            if (size < 0 || size > bytes.Length - length) return false;
            byte[] itembytes = new byte[size];
            System.Array.Copy(bytes, length, itembytes, 0, itembytes.Length);
            // The caller's isVersion flag goes to the template, while the base rectangle below
            // always gets true.
            m_defaultPersonItem.LoadData(itembytes, isVersion);
            length += (int)size;

            // 读取区域数据
            if (bytes.Length - length < 8) return false;
            size = BitConverter.ToInt64(bytes, length);
            length += 8;
            if (size < 0 || size > bytes.Length - length) return false;
            itembytes = new byte[size];
            System.Array.Copy(bytes, length, itembytes, 0, itembytes.Length);
            base.LoadData(itembytes, true);
           
            // Any bytes after the base block are ignored.
            return true;
        }

    }
}
