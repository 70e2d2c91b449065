/*
 * Holds one vertex of a MapItemArea: a coordinate, an angle value and select and drag flags.
 * Changing the coordinate, angle or selection through its property makes the owning area redraw.
 * Unchanged values and IsDrag do not trigger a redraw. Points are saved as 24 bytes: X and Y
 * divided by the canvas's initial width and height, then the angle, each as a double. Loading
 * stores those fractions as the coordinate, so FormatScalePoint must be called afterwards to turn
 * them back into canvas coordinates.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace WelneTro.MapCtrl
{
	/// <summary>
	/// 点的信息类
	/// </summary>
	public class PointInfo
	{
		private MapItemArea m_ItemArea;

		private Point m_Coordinate;

		private double m_Radian;

		private bool m_IsDrag;

        private bool m_IsSelect = false; 

		/// <summary>
		/// 构造一个PointInfo实例
		/// </summary>
		/// <param name="itemArea">area实例</param>
		/// <param name="pt">绘制坐标</param>
		/// <param name="redian">角度</param>
        public PointInfo(MapItemArea itemArea, Point pt, double redian)
		{
			this.m_ItemArea = itemArea;
			this.m_Radian = redian;
			this.m_Coordinate = pt;
			this.m_IsDrag = false;
		}

		/// <summary>
		/// 构造一个PointInfo实例，默认角度为90度
		/// </summary>
		/// <param name="itemArea">area实例</param>
		/// <param name="pt">绘制坐标</param>
        public PointInfo(MapItemArea itemArea, Point pt): this(itemArea, pt, 90)
		{ }

        /// <summary>
        /// 构造一个PointInfo实例
        /// </summary>
        /// <param name="itemArea">arae实例</param>
        /// <param name="bytes">二进制坐标信息</param>
        public PointInfo(MapItemArea itemArea, byte[] bytes)
        {
            this.m_ItemArea = itemArea;
            // Decoding goes through the property setters, which call ReDraw on the owner when a
            // value changes, so itemArea must be non-null here.
            this.GetPointInfo(bytes);
        }

        /// <summary>
        /// 替换坐标
        /// </summary>
        /// <param name="x">x值</param>
        /// <param name="y">y值</param>
        /// <returns></returns>
        public PointInfo ReplacePoint(double x, double y)
        {
            // The values are added to the current coordinate as offsets, not assigned. The field
            // is written directly, so no redraw follows.
            this.m_Coordinate.X += x;
            this.m_Coordinate.Y += y;
            return this;
        }

		/// <summary>
		/// 获取或设置点坐标
		/// </summary>
		public Point Coordinate
		{
			get { return m_Coordinate; }
			set 
			{
				if (this.m_Coordinate != value)
				{
					this.m_Coordinate = value;
					// The owning area redraws only when the point actually changes, which avoids
					// needless redraws during repeated identical updates.
					this.m_ItemArea.ReDraw();
				}
			}
		}

		/// <summary>
		/// 获取或设置角度
		/// </summary>
		public double Radian
		{
			get { return this.m_Radian; }
			set 
			{
				if(this.m_Radian != value)
				{
					this.m_Radian = value;
					this.m_ItemArea.ReDraw();
				}
			}
		}

        public bool IsSelect
        {
            get { return this.m_IsSelect;}
            set {
                if( this.m_IsSelect != value ){
                    this.m_IsSelect = value;
                    this.m_ItemArea.ReDraw();
                }
            }
        }

		/// <summary>
		/// 获取或设置是否处于拖曳状态
		/// </summary>
		public bool IsDrag
		{
			get { return this.m_IsDrag; }
			set
			{
				if(this.m_IsDrag != value)
				{
					this.m_IsDrag = value;
				}
			}
		}

        /// <summary>
        /// 获取点信息二进制
        /// </summary>
        /// <param name="initialWidth">画布初始化宽度</param>
        /// <param name="initialHeight">画布初始化高度</param>
        /// <returns>二进制数据</returns>
        public byte[] GetBytes(double initialWidth, double initialHeight)
        {
            // Coordinates are stored as fractions of the initial canvas size. For example, X = 200
            // on an 800-wide canvas is saved as 0.25.
            byte[] bit_x = BitConverter.GetBytes(this.Coordinate.X / initialWidth);
            byte[] bit_y = BitConverter.GetBytes(this.Coordinate.Y / initialHeight);
            byte[] bit_redian = BitConverter.GetBytes(this.Radian);
            return Enumerable.Concat(Enumerable.Concat(bit_x, bit_y), bit_redian).ToArray();
        }

        /// <summary>
        /// 设置点信息
        /// </summary>
        /// <param name="bytes">二进制流</param>
        /// <returns></returns>
        public PointInfo GetPointInfo(byte[] bytes)
        {
            Point pt= new Point();
            // The bytes must hold at least 24 bytes: X at offset 0, Y at 8 and the angle at 16.
            pt.X = BitConverter.ToDouble(bytes, 0);
            pt.Y = BitConverter.ToDouble(bytes, 8);
            this.Radian = BitConverter.ToDouble(bytes, 16);
            // The coordinate set here is still the saved fraction, not a canvas position.
            this.Coordinate = pt;
            return this;
        }

        /// <summary>
        /// 格式化缩放和平移后的坐标
        /// </summary>
        /// <param name="initialWidth">画布初始化宽度</param>
        /// <param name="initialHeight">画布初始化高度</param>
        public void FormatScalePoint(double initialWidth, double initialHeight)
        {
            // Scales the loaded fractions back to canvas units. For example, 0.25 on a 1000-wide
            // canvas becomes X = 250.
            this.Coordinate = new Point(this.Coordinate.X * initialWidth, this.Coordinate.Y * initialHeight);
        }
	}
}
