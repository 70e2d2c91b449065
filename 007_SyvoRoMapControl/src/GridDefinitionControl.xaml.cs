/*
 * Draws a MaxRow by MaxColumn grid of bordered cells and lets the user pick a size by hovering,
 * highlighting the block of cells from the top-left corner to the cell under the pointer. The
 * cells are built when the inner Grid loads, so MaxRow and MaxColumn must be set before then.
 * Mouse moves update SelectRowCount, SelectColumnCount and a localized description, and mouse
 * leave resets them to zero. A left click raises SelectionChanged, leaving the chosen size in
 * those two properties for the handler to read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelneTro.Utility.MultiLanguage;
using System.Windows.Media;

namespace SyvoRo.MapControl
{
	/// <summary>
	/// GridDefinitionControl.xaml 的交互逻辑
	/// </summary>
	public partial class GridDefinitionControl : UserControl
	{
		/// <summary>
		/// Cells indexed [row, column] and filled by LoadGrid; it stays null if either maximum is
		/// not positive, and then RefreshGridRectStatus does nothing.
		/// </summary>
		private Border[,] BorderArray;

		#region -- 绑定属性 --
		/// <summary>
		/// 选中描述信息绑定属性
		/// </summary>
		public static readonly DependencyProperty SelectionDescriptionProperty = DependencyProperty.Register(
			"SelectionDescription", typeof(string), typeof(GridDefinitionControl), new UIPropertyMetadata(String.Empty));

		/// <summary>
		/// 展示的最大列数绑定属性
		/// </summary>
		public static readonly DependencyProperty MaxColumnProperty = DependencyProperty.Register(
			"MaxColumn", typeof(int), typeof(GridDefinitionControl), new UIPropertyMetadata(0));

		/// <summary>
		/// 展示的最大行数绑定属性
		/// </summary>
		public static readonly DependencyProperty MaxRowProperty = DependencyProperty.Register(
			"MaxRow", typeof(int), typeof(GridDefinitionControl), new UIPropertyMetadata(0));

		/// <summary>
		/// 选中列数绑定属性
		/// </summary>
		public static readonly DependencyProperty SelectColumnCountProperty = DependencyProperty.Register(
			"SelectColumnCount", typeof(int), typeof(GridDefinitionControl), new UIPropertyMetadata(0));

		/// <summary>
		/// 选中行数绑定属性
		/// </summary>
		public static readonly DependencyProperty SelectRowCountProperty = DependencyProperty.Register(
			"SelectRowCount", typeof(int), typeof(GridDefinitionControl), new UIPropertyMetadata(0));

		/// <summary>
		/// 预留颜色方格背景色属性(白色）
		/// </summary>
		public static readonly DependencyProperty NormalRectBackgroundProperty = DependencyProperty.Register(
			 "NormalRectBackground", typeof(Brush), typeof(GridDefinitionControl), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255))));

		/// <summary>
		/// 选中颜色方格背景色属性（淡蓝）
		/// </summary>
		public static readonly DependencyProperty SelectRectBackgroundProperty = DependencyProperty.Register(
			 "SelectRectBackground", typeof(Brush), typeof(GridDefinitionControl), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(13, 128, 133))));

		/// <summary>
		/// 方格边框颜色绑定属性
		/// </summary>
		public static readonly DependencyProperty RectBorderBrushProperty = DependencyProperty.Register(
			"RectBorderBrush", typeof(Brush), typeof(GridDefinitionControl), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 0, 0))));

		/// <summary>
		/// 标题背景色绑定属性
		/// </summary>
		public static readonly DependencyProperty TitleRectBrushProperty = DependencyProperty.Register(
			"TitleRectBrush", typeof(Brush), typeof(GridDefinitionControl), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(228, 232, 238))));

		#endregion -- 绑定属性  End --

		#region -- 属性 --
		/// <summary>
		/// 选中描述信息属性
		/// </summary>
		private string SelectionDescription
		{
			get { return (string)GetValue(SelectionDescriptionProperty); }
			set { SetValue(SelectionDescriptionProperty, value); }
		}

		/// <summary>
		/// 展示的最大列数属性
		/// </summary>
		public int MaxColumn
		{
			get { return (int)GetValue(MaxColumnProperty); }
			set { SetValue(MaxColumnProperty, value); }
		}

		/// <summary>
		/// 展示的最大行数属性
		/// </summary>
		public int MaxRow
		{
			get { return (int)GetValue(MaxRowProperty); }
			set { SetValue(MaxRowProperty, value); }
		}

		/// <summary>
		/// 选中列数属性
		/// </summary>
		public int SelectColumnCount
		{
			get { return (int)GetValue(SelectColumnCountProperty); }
			// Counts are set only by the mouse handlers inside this control.
			private set
			{
				SetValue(SelectColumnCountProperty, value);
			}
		}

		/// <summary>
		/// 选中行数属性
		/// </summary>
		public int SelectRowCount
		{
			get { return (int)GetValue(SelectRowCountProperty); }
			private set { SetValue(SelectRowCountProperty, value); }
		}

		/// <summary>
		/// 预留颜色方格背景色属性(白色）
		/// </summary>
		public Brush NormalRectBackground
		{
			get { return (Brush)GetValue(NormalRectBackgroundProperty); }
			set { SetValue(NormalRectBackgroundProperty, value); }
		}

		/// <summary>
		/// 选中颜色方格背景色属性（淡蓝）
		/// </summary>
		public Brush SelectRectBackground
		{
			get { return (Brush)GetValue(SelectRectBackgroundProperty); }
			set { SetValue(SelectRectBackgroundProperty, value); }
		}

		/// <summary>
		/// 方格边框颜色属性
		/// </summary>
		public Brush RectBorderBrush
		{
			get { return (Brush)GetValue(RectBorderBrushProperty); }
			set { SetValue(RectBorderBrushProperty, value); }
		}

		/// <summary>
		/// 标题背景色属性
		/// </summary>
		public Brush TitleRectBrush
		{
			get { return (Brush)GetValue(TitleRectBrushProperty); }
			set { SetValue(TitleRectBrushProperty, value); }
		}
		#endregion -- 属性 End --


		/// <summary>
		/// 选择更改事
		/// </summary>
		public event RoutedEventHandler SelectionChanged;


		public GridDefinitionControl()
		{
			InitializeComponent();

			// Text shown before any hover; mouse leave restores the same key.
			this.SelectionDescription = MultiLanguageHelper.GetMultiLanguage("GridDefinitionControl.DefaultDescription", this);
			this.Grid.Loaded += new RoutedEventHandler(GridDefinitionControl_Loaded);
			this.Grid.MouseMove += new MouseEventHandler(Grid_MouseMove);
			this.Grid.MouseLeave += new MouseEventHandler(Grid_MouseLeave);
			this.Grid.MouseLeftButtonDown += new MouseButtonEventHandler(Grid_MouseLeftButtonDown);
		}

		private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// A click counts only once the pointer has covered at least one cell. The event
			// carries null arguments, so handlers read the counts from the control.
			if (this.SelectColumnCount != 0 && this.SelectRowCount != 0 && SelectionChanged != null)
			{
				SelectionChanged(this, null);
			}
		}

		private void Grid_MouseLeave(object sender, MouseEventArgs e)
		{
			this.SelectRowCount = 0;
			this.SelectColumnCount = 0;
			this.SelectionDescription = MultiLanguageHelper.GetMultiLanguage("GridDefinitionControl.DefaultDescription", this);
			RefreshGridRectStatus();
		}

		private void Grid_MouseMove(object sender, MouseEventArgs e)
		{
			Point currentPoint = e.GetPosition(this.Grid);

			// Divides the pointer position by one cell's size and rounds up, giving 1-based
			// counts: with ActualHeight 200 and MaxRow 10 a cell is 20 high, so Y = 45 gives 2.25
			// and a count of 3. A position exactly on the top or left edge gives 0.
			SelectRowCount = (int)Math.Ceiling(currentPoint.Y / (this.Grid.ActualHeight / MaxRow));
			SelectColumnCount = (int)Math.Ceiling(currentPoint.X / (this.Grid.ActualWidth / MaxColumn));
			// The format receives the row count first and the column count second.
			this.SelectionDescription = String.Format(MultiLanguageHelper.GetMultiLanguage("GridDefinitionControl.SelectionDescriptionFormat", this), SelectRowCount, SelectColumnCount);
			RefreshGridRectStatus();
		}

		private void GridDefinitionControl_Loaded(object sender, RoutedEventArgs e)
		{
			LoadGrid();
		}

		private void LoadGrid()
		{
			// Clears earlier rows, columns and cells so the grid is rebuilt from scratch each time
			// the inner Grid loads.
			this.Grid.ColumnDefinitions.Clear();
			this.Grid.RowDefinitions.Clear();
			this.Grid.Children.Clear();

			if (MaxColumn > 0 && MaxRow > 0)
			{
				for (int i = 0; i < MaxColumn; i++)
				{
					ColumnDefinition cd = new ColumnDefinition();
					// Star sizing splits the space equally, which the division in Grid_MouseMove
					// relies on.
					cd.Width = new GridLength(1, GridUnitType.Star);
					this.Grid.ColumnDefinitions.Add(cd);
				}

				for (int j = 0; j < MaxRow; j++)
				{
					RowDefinition rd = new RowDefinition();
					rd.Height = new GridLength(1, GridUnitType.Star);
					this.Grid.RowDefinitions.Add(rd);
				}

				// Border brush and background are read as each cell is built, so a later change to
				// RectBorderBrush reaches only cells built by a later load; the background is
				// reapplied on every refresh.
				BorderArray = new Border[MaxRow, MaxColumn];
				for (int i = 0; i < MaxRow; i++)
				{
					for (int j = 0; j < MaxColumn; j++)
					{
						Border border = new Border();
						border.BorderThickness = new Thickness(1);
						border.BorderBrush = RectBorderBrush;
						border.Background = NormalRectBackground;
						border.Margin = new Thickness(0.5);
						this.Grid.Children.Add(border);

						Grid.SetRow(border, i);
						Grid.SetColumn(border, j);

						BorderArray[i, j] = border;
					}
				}
			}
		}

		private void RefreshGridRectStatus()
		{
			if (BorderArray == null)
			{
				return;
			}
			for (int i = 0; i < BorderArray.GetLength(0); i++)
			{
				for (int j = 0; j < BorderArray.GetLength(1); j++)
				{
					// A cell is highlighted when its row index is below SelectRowCount and its
					// column index is below SelectColumnCount; counts of 3 and 2 give rows 0 to 2
					// and columns 0 to 1, six cells, and a count of 0 highlights nothing.
					if (i <= SelectRowCount - 1 && j <= SelectColumnCount - 1)
					{
						BorderArray[i, j].Background = SelectRectBackground;
					}
					else
					{
						BorderArray[i, j].Background = NormalRectBackground;
					}
				}
			}
		}
	}
}
