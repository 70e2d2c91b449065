/*
 * Places a Flash animation on the map canvas as a map item. A UiFlashControl is created with the
 * item and returned as its visual, so the canvas displays that control directly. Position and size
 * overrides store the values in the base fields and apply them through Canvas.SetLeft, SetTop,
 * Width and Height, then invalidate the canvas measure. LoadFile applies the stored size only
 * after a successful load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelneTro.FlashControl;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 地图元素之Flash动画
    /// </summary>
    public class MapItemFlash : MapItem
    {
        #region Own Class構造

        // 用于显示flash动画的容器
        private UiFlashControl m_FlashCtrl = new UiFlashControl();

        public MapItemFlash(MapCanvas canvas)
            :base(canvas)
        {

        }

        /// <summary>
        /// 加载动画文件
        /// </summary>
        /// <remarks>
        /// 判断是否加载成功由返回值确定
        /// </remarks>
        /// <param name="strFilePath">动画文件路径</param>
        /// <returns></returns>
        public bool LoadFile(string strFilePath)
        {
            // The stored m_Size is applied after loading, so a size set earlier through SetSize
            // also holds for the loaded animation.
            if (m_FlashCtrl.LoadFile(strFilePath))
            {
                // 设置大小
                this.m_FlashCtrl.Width = m_Size.Width;
                this.m_FlashCtrl.Height = m_Size.Height;

                return true;
            }
            return false;
        }

        #endregion

        #region Override方法

        /// <summary>
        /// 获取绘制对象
        /// </summary>
        /// <remarks>
        /// 获取该对象时，必须以虚拟方式获取其实地图对象，子类重写该方法，
        /// 并实例化一个自定义绘制对象，自定义绘制对象包含该地图对象，便于修改
        /// </remarks>
        /// <returns>绘制对象</returns>
        public override Visual GetShowObject()
        {
            // The Flash control itself is the drawn object, so layout changes go straight to it.
            return this.m_FlashCtrl;
        }

        /// <summary>
        /// 设置位置
        /// </summary>
        /// <remarks>
        /// 设置当前CustomDrawMapItem的横坐标值。子类继承该方法，设置自身的横坐标
        /// </remarks>
        ///  <param name="pt">绘制的横坐标（画面所再位置）</param>
        /// <param name="bReDraw">是否重绘</param>
        public override void SetPoint(System.Windows.Point pt, bool bReDraw = false)
        {
            // Nothing is stored or moved while the item has no canvas, so a position set before
            // attachment is not kept.
            if (this.m_FlashCtrl != null && m_Canvas != null)
            {
                this.m_Pt = pt;
                Canvas.SetLeft(this.m_FlashCtrl, pt.X);
                Canvas.SetTop(this.m_FlashCtrl, pt.Y);
                // Invalidating the canvas measure lets the canvas lay out the moved control again.
                m_Canvas.InvalidateMeasure();
            }
        }


        /// <summary>
        /// 设置控件大小
        /// </summary>
        /// <remarks>
        /// 通过重写该方法，设置动画播放器大小
        /// </remarks>
        /// <param name="size">设置大小</param>
        /// <param name="bReDraw">是否重绘</param>
        public override void SetSize(System.Windows.Size size, bool bReDraw = false)
        {
            if (this.m_FlashCtrl != null && m_Canvas != null)
            {
                // As in SetPoint, the size is stored only when a canvas exists. A later LoadFile
                // therefore uses the last size applied here.
                m_Size = size;
                this.m_FlashCtrl.Width = size.Width;
                this.m_FlashCtrl.Height = size.Height;
                m_Canvas.InvalidateMeasure();
            }
        }

        #endregion

    }
}
