/*
 * Serves as a canvas for customizing a base cell. It creates the base cell on construction and
 * again on demand, forwards background images and new cells to it, and serializes its own child
 * items. SaveData expects every child to be a MapItem and writes a header and a payload for each
 * one not flagged as automatic. It then switches drawing to the edit-item mode.
 */
namespace WelneTro.MapCtrl
{
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Media;

    public class MapCustomizeCellTool : MapCanvas
    {
        private MapCustomizeBaseCell m_BaseCell;

        public MapCustomizeCellTool()
        {
            this.m_BaseCell = new MapCustomizeBaseCell(this);
        }

        public MapCustomizeBaseCell BaseCell
        {
            get
            {
                return this.m_BaseCell;
            }
            set
            {
                this.m_BaseCell = value;
            }
        }

        /// <summary>
        /// If the BaseCell property was set to null, the base cell is recreated first, so
        /// SetBackImage never runs on a null reference.
        /// </summary>
        public void SetCustomizeBaseCell(string uri)
        {
            if (this.m_BaseCell == null)
            {
                this.CreateMapCustomizeBaseCell();
            }
            this.m_BaseCell.SetBackImage(uri);
        }

        public void CreateMapCustomizeBaseCell()
        {
            this.m_BaseCell = new MapCustomizeBaseCell(this);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if ((double.IsInfinity(availableSize.Width) || double.IsInfinity(availableSize.Height)))
            {
                // An unbounded width or height falls back to a fixed 640 by 480 size instead of
                // reporting an infinite desired size.
                return new Size(640.0, 480.0);
            }
            return availableSize;
        }

        public MapCustomizeCell AddCustomizeCell(string uri)
        {
            if (this.m_BaseCell != null)
            {
                return this.m_BaseCell.AddCustomizeCell(uri);
            }
            return null;
        }

        /// <summary>
        /// The returned list alternates header and payload: for two saved items it holds header1,
        /// data1, header2, data2, and each header records its payload's length under the item's
        /// key.
        /// </summary>
        public List<byte[]> SaveData()
        {
            List<byte[]> list = new List<byte[]>();
            foreach (Visual visual in base.Children)
            {
                MemoryStream stream = new MemoryStream();
                MapItem item = (MapItem)visual;
                if (!item.IsAutoMapItem)
                {
                    GraphicItem graphicItem = default(GraphicItem);
                    item.SaveData(this, stream);
                    graphicItem.DateLength = ((int)stream.Length);
                    list.Add(graphicItem.GetStructBytes(item.Key));
                    list.Add(stream.ToArray());
                }
            }
            base.UseDrawMethods(ShowModel.EditItemModel);
            return list;
        }
    }
}
