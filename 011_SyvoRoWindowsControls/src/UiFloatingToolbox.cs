/*
 * Implements a WPF toolbox control that folds and unfolds its children behind a clickable arrow
 * shape. Children live in a private StackPanel that OnApplyTemplate places into the template's
 * toolbox presenter. Changing IsExpand runs IsExpandPropertyChanged, which animates the
 * presenter's width or height between zero and the largest child size. When that animation
 * completes, StartAnimBoxAnimation enables the children and flips the arrow. Before the control is
 * loaded, both steps use zero durations and run at once, so the initial state is applied without
 * visible motion.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace SyvoRo.Windows.Controls
{
	/// <summary>
	/// Toolbox for floating over main content.
	/// </summary>
	[ContentProperty("Children")]
	[Localizability(LocalizationCategory.Ignore)]
	public class UiFloatingToolbox : Control, IAddChild
	{
		#region グローバル変数
		/// <summary>
		/// コンストラクタ用・コントロールの標準テンプレートの格納用。
		/// </summary>
		private static readonly ControlTemplate DefaultTemplate;

		/// <summary>
		/// 「Floating」を格納する。
		/// </summary>
		private Path m_Floating;

		/// <summary>
		/// 「PanelBack」用の格納用。
		/// </summary>
		private Panel m_PanelBack;

		/// <summary>
		/// 「StackPanel」用の格納用。
		/// </summary>
		private readonly StackPanel m_Panel;

		/// <summary>
		/// 「Storyboard」用の格納用。
		/// </summary>
		private readonly Storyboard m_Storyboard;

		/// <summary>
		/// 「DoubleAnimation」（矢印用）を格納する。
		/// </summary>
		private readonly DoubleAnimation m_AnimArrow;

		/// <summary>
		/// 「DoubleAnimation」（ボックス用）を格納する。
		/// </summary>
		private readonly DoubleAnimation m_AnimBox;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクター。
		/// </summary>
		static UiFloatingToolbox()
		{
			// Registration runs once per type, so every instance shares the events, properties and
			// template loaded here.
			Type type = typeof(UiFloatingToolbox);

			// Direct routing means Expanded and Folded reach only handlers attached to this
			// control, never its ancestors.
			ExpandedEvent = EventManager.RegisterRoutedEvent("Expanded", RoutingStrategy.Direct, typeof(RoutedEventHandler), type);
			FoldedEvent = EventManager.RegisterRoutedEvent("Folded", RoutingStrategy.Direct, typeof(RoutedEventHandler), type);

			// Adding ownership of DockPanel.Dock lets OnPropertyChanged see Dock changes, with
			// Bottom (a horizontal layout) as the default.
			DockPanel.DockProperty.AddOwner(type, new FrameworkPropertyMetadata(Dock.Bottom));
			IsExpandProperty = DependencyProperty.Register("IsExpand", typeof(bool), type, new PropertyMetadata(false));
			ArrowStrokeProperty = DependencyProperty.Register("ArrowStroke", typeof(Brush), type, new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 174, 249, 255))));
			ArrowFillProperty = DependencyProperty.Register("ArrowFill", typeof(Brush), type, new PropertyMetadata(new LinearGradientBrush(Color.FromArgb(255, 123, 234, 255), Color.FromArgb(255, 0, 171, 214), 90.0)));

			// The relative component URI loads the dictionary from this assembly, and its
			// "DefaultTemplate" entry becomes every instance's template.
			ResourceDictionary resource = new ResourceDictionary(){ Source = new Uri("/SyvoRo.Windows.Controls;component/UiFloatingToolbox.xaml",UriKind.Relative)};
			DefaultTemplate = resource["DefaultTemplate"] as ControlTemplate;
		}

		/// <summary>
		/// コンストラクター。
		/// </summary>
		public UiFloatingToolbox()
		{
			m_Panel = new StackPanel();
			m_AnimBox = new DoubleAnimation();
			m_AnimArrow = new DoubleAnimation();
			m_Storyboard = new Storyboard();
			// Only the arrow animation belongs to the storyboard; the box animation is started
			// directly on its target with BeginAnimation.
			m_Storyboard.Children.Add(m_AnimArrow);

			// This runs before any Dock value is set, so the panel starts horizontal.
			DockPropertyChanged();
			Template = DefaultTemplate;
			m_Panel.SizeChanged += m_Panel_SizeChanged;
			m_AnimBox.Completed += m_AnimBox_Completed;
		}
		#endregion

		#region ZC_Orientation
		/// <summary>
		/// 最終的に配置される向きを取得する。
		/// </summary>
		private Orientation GetOrientation()
		{
			// ReadLocalValue returns UnsetValue when Dock has no local value, and the cast then
			// yields null, giving Bottom; values coming from styles are therefore not seen here.
			// For example, Dock.Left gives Vertical, so the width is what gets animated.
			Dock dock = (ReadLocalValue(DockPanel.DockProperty) as Dock?) ?? Dock.Bottom;
			switch (dock)
			{
			case Dock.Left:
			case Dock.Right:
				return Orientation.Vertical;
			default:
				return Orientation.Horizontal;
			}
		}
		#endregion

		#region ZS_GetPanelActualSize
		/// <summary>
		/// パネル内にある一番大きい要素の横・高さを取得する。
		/// </summary>
		private double GetPanelActualSize(Panel panel, Orientation orientation)
		{
			// An empty panel, or one holding no FrameworkElement, gives 0.
			double result = 0;
			foreach (FrameworkElement element in panel.Children.OfType<FrameworkElement>())
			{
				double size = 0;
				if (element is Panel)
				{
					// A nested panel counts as its largest descendant, and its own margin is not
					// added.
					size = GetPanelActualSize((Panel)element, orientation);
				}
				else
				{
					Thickness margin = element.Margin;
					if (orientation == Orientation.Vertical)
					{
						// Before loading, ActualWidth is still 0, so the declared Width is used
						// instead.
						size = (element.IsLoaded ? element.ActualWidth : element.Width) + margin.Left + margin.Right;
					}
					else
					{
						// For example, children 24 and 30 high, each with top and bottom margins
						// of 2, give 26 and 34, and the result is 34.
						size = (element.IsLoaded ? element.ActualHeight : element.Height) + margin.Top + margin.Bottom;
					}
				}
				if (result < size)
				{
					result = size;
				}
			}
			return result;
		}
		#endregion

		#region ZS_Event
		/// <summary>
		/// ストーリーボードを開始する。
		/// </summary>
		private void StartAnimBoxAnimation()
		{
			// The children stay disabled until the box animation completes, and are only
			// re-enabled if the toolbox is expanded.
			m_Panel.IsEnabled = IsExpand;

			if (!IsExpand && m_PanelBack != null)
			{
				m_PanelBack.Background = null;
			}

			if (m_Floating != null)
			{
				if (IsLoaded)
				{
					m_AnimArrow.Duration = TimeSpan.FromMilliseconds(200);
				}
				else
				{
					m_AnimArrow.Duration = TimeSpan.FromMilliseconds(0);
				}

				m_Storyboard.Stop();
				// Vertical docking flips the arrow horizontally and horizontal docking flips it
				// vertically; the path expects the template's RenderTransform to expose ScaleX and
				// ScaleY.
				Storyboard.SetTargetProperty(m_AnimArrow, new PropertyPath(GetOrientation() == Orientation.Vertical ? "RenderTransform.ScaleX" : "RenderTransform.ScaleY"));
				// With By left null, From is null, so the arrow scales from its current value.
				m_AnimArrow.From = m_AnimArrow.By;
				if (IsExpand)
				{
					// A scale of -1 mirrors the arrow to show the expanded state, and 1 restores
					// it.
					m_AnimArrow.To = -1;
				}
				else
				{
					m_AnimArrow.To = 1;
				}
				m_Storyboard.Begin();
			}
		}

		/// <summary>
		/// DockProperty が変更された場合に呼ばれる。
		/// </summary>
		private void DockPropertyChanged()
		{
			m_Panel.Orientation = GetOrientation();
		}

		/// <summary>
		/// IsExpand が変更された場合に呼ばれる。
		/// </summary>
		private void IsExpandPropertyChanged()
		{
			if (IsExpand && m_PanelBack != null)
			{
				// The background is shown as soon as expansion starts, but it is removed only
				// after folding completes.
				m_PanelBack.Background = Background;
			}
			UIElement target = Storyboard.GetTarget(m_AnimBox) as UIElement;
			if (target != null)
			{
				if (IsLoaded)
				{
					m_AnimBox.Duration = TimeSpan.FromMilliseconds(400);
				}
				else
				{
					m_AnimBox.Duration = TimeSpan.FromMilliseconds(0);
				}
				Orientation orientation = GetOrientation();
				double actualSize = GetPanelActualSize(m_Panel, orientation);
				DependencyProperty p = orientation == Orientation.Vertical ? FrameworkElement.WidthProperty : FrameworkElement.HeightProperty;

				// Both axes are cleared so that an animation left on the other axis after a Dock
				// change no longer holds its value.
				target.BeginAnimation(FrameworkElement.WidthProperty, null);
				target.BeginAnimation(FrameworkElement.HeightProperty, null);
				if (IsExpand)
				{
					// With By null, expansion starts from 0 and folding starts from the full size.
					m_AnimBox.From = m_AnimBox.By ?? 0;
					m_AnimBox.To = actualSize;
				}
				else
				{
					m_AnimBox.From = m_AnimBox.By ?? actualSize;
					m_AnimBox.To = 0;
				}
				m_Panel.IsEnabled = false;
				target.BeginAnimation(p, m_AnimBox);

				// The Completed event is not relied on while unloaded, so the follow-up step runs
				// immediately here.
				if (!IsLoaded)
				{
					StartAnimBoxAnimation();
				}
			}
		}

		/// <summary>
		/// Animation が完了した場合に呼ばれる。
		/// </summary>
		private void m_AnimBox_Completed(object sender, EventArgs e)
		{
			StartAnimBoxAnimation();
		}

		/// <summary>
		/// ロードされていない且つサイズが変更される場合に呼ばれる
		/// </summary>
		private void m_Panel_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Once loaded, later child size changes do not re-run the box sizing.
			if (IsLoaded)
			{
				return;
			}
			IsExpandPropertyChanged();
		}

		/// <summary>
		/// 装飾物がクリックされた場合に呼ばれる。
		/// </summary>
		private void FloatingPath_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				// Setting the property goes through OnPropertyChanged, which animates the box and
				// raises Expanded or Folded.
				IsExpand = !IsExpand;
			}
		}
		#endregion

		#region C_OnPropertyChanged
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == DockPanel.DockProperty)
			{
				DockPropertyChanged();
			}
			else if (e.Property == IsExpandProperty)
			{
				IsExpandPropertyChanged();

				if (IsExpand)
				{
					// The event is raised when the animation starts, not when it finishes.
					RaiseEvent(new RoutedEventArgs(ExpandedEvent, this));
				}
				else
				{
					RaiseEvent(new RoutedEventArgs(FoldedEvent, this));
				}
			}
		}
		#endregion

		#region C_OnApplyTemplate
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Unhooking the old path keeps a reapplied template from toggling IsExpand twice per
			// click.
			if (m_Floating != null)
			{
				m_Floating.PreviewMouseUp -= FloatingPath_PreviewMouseUp;
			}
			m_PanelBack = GetTemplateChild("PART_Panel") as Panel;
			m_Floating = GetTemplateChild("PART_Floating") as Path;
			if (m_Floating != null)
			{
				m_Floating.PreviewMouseUp += FloatingPath_PreviewMouseUp;
			}

			ContentPresenter presenter = GetTemplateChild("PART_Toolbox") as ContentPresenter;
			if (presenter != null)
			{
				// The private StackPanel becomes the presenter's content, so Children are shown
				// inside PART_Toolbox.
				presenter.Content = m_Panel;
			}

			// Either template part may be missing; the animation steps check for a null target or
			// path before using it.
			Storyboard.SetTarget(m_AnimArrow, m_Floating);
			Storyboard.SetTarget(m_AnimBox, presenter);
			// This applies the current IsExpand state to the newly found template parts.
			IsExpandPropertyChanged();
		}
		#endregion

		#region D_DependencyProperty
		/// <summary>
		/// 展開イベント。
		/// </summary>
		public static readonly RoutedEvent ExpandedEvent;

		/// <summary>
		/// 折り畳みイベント。
		/// </summary>
		public static readonly RoutedEvent FoldedEvent;

		/// <summary>
		/// 開いているかたたんでいるか。
		/// </summary>
		public static readonly DependencyProperty IsExpandProperty;

		/// <summary>
		/// 矢印のストローク部分。
		/// </summary>
		public static readonly DependencyProperty ArrowStrokeProperty;

		/// <summary>
		/// 矢印のフイルのパート。
		/// </summary>
		public static readonly DependencyProperty ArrowFillProperty;

		public event RoutedEventHandler Expanded
		{
			add
			{
				AddHandler(ExpandedEvent, value);
			}
			remove
			{
				RemoveHandler(ExpandedEvent, value);
			}
		}

		public event RoutedEventHandler Folded
		{
			add
			{
				AddHandler(FoldedEvent, value);
			}
			remove
			{
				RemoveHandler(FoldedEvent, value);
			}
		}

		/// <summary>
		/// The default is false, so a new toolbox starts folded.
		/// </summary>
		public bool IsExpand
		{
			get
			{
				return (bool)GetValue(IsExpandProperty);
			}
			set
			{
				SetValue(IsExpandProperty, value);
			}
		}

		/// <summary>
		/// 矢印のストローク部分。
		/// </summary>
		public Brush ArrowStroke
		{
			get
			{
				return GetValue(ArrowStrokeProperty) as Brush;
			}
			set
			{
				SetValue(ArrowStrokeProperty, value);
			}
		}

		/// <summary>
		/// 矢印のフイルのパート。
		/// </summary>
		public Brush ArrowFill
		{
			get
			{
				return GetValue(ArrowFillProperty) as Brush;
			}
			set
			{
				SetValue(ArrowFillProperty, value);
			}
		}
		#endregion

		#region IAddChild 実装
		/// <summary>
		/// 子追加メソッド、FlotingPathのAttachedPropertyのDockをセットして使うことを推奨。
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public UIElementCollection Children
		{
			get
			{
				// Elements added here go straight into the panel that is measured and animated.
				return m_Panel.Children;
			}
		}
		void IAddChild.AddChild(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			UIElement element = value as UIElement;
			if (element == null)
			{
				throw new ArgumentNullException("value");
			}

			// Children set from XAML arrive here through the Children content property.
			Children.Add(element);
		}
		void IAddChild.AddText(string text)
		{
			throw new TypeInitializationException(typeof(UIElement).FullName, null);
		}
		#endregion
	}
}
