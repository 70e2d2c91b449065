/*
 * Extends the WPF Button with styling dependency properties for its template and fades two
 * template parts, BackgroundChrome and ForegroundChrome, in and out. DetermineChromeVisibility
 * decides show or hide from enabled, focused, hover-button and mouse-over state, and is called on
 * template application, load, mouse enter and leave, and enabled or focus changes. ShowChrome and
 * HideChrome each start a new Opacity storyboard for every part found. A MouseInput instance feeds
 * pointer movement into AnchorPoint.
 */
using WelneTro.Theme.Helper;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Media;

namespace WelneTro.Theme
{
    public class UiButtonExtend : Button
    {
        #region Public Fields

        /// <summary>
        /// AnchorPoint is written by the MouseInput Move handler in the constructor; its default is
        /// (0,0).
        /// </summary>
        public static readonly DependencyProperty AnchorPointProperty =
            DependencyProperty.Register("AnchorPoint", typeof(Point), typeof(UiButtonExtend), new PropertyMetadata(default(Point)));

        public static readonly DependencyProperty CornerRadiusProperty =
    DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(UiButtonExtend), new PropertyMetadata(new CornerRadius(2)));

        public static readonly DependencyProperty FlatnessProperty =
            DependencyProperty.Register("Flatness", typeof(double), typeof(UiButtonExtend), new PropertyMetadata(0.0));

        public static readonly DependencyProperty GlossProperty =
            DependencyProperty.Register("Gloss", typeof(double), typeof(UiButtonExtend), new PropertyMetadata(.5));

        public static readonly DependencyProperty GlowProperty =
            DependencyProperty.Register("Glow", typeof(double), typeof(UiButtonExtend), new PropertyMetadata(1.0));

        public static readonly DependencyProperty InnerBorderThicknessProperty =
      DependencyProperty.Register("InnerBorderThickness", typeof(Thickness), typeof(UiButtonExtend), new PropertyMetadata(new Thickness(1)));

        /// <summary>
        /// When true, an enabled, unfocused button shows its chrome only while the mouse is over
        /// it.
        /// </summary>
        public static readonly DependencyProperty IsHoverButtonProperty =
            DependencyProperty.Register("IsHoverButton", typeof(bool), typeof(UiButtonExtend), new PropertyMetadata(false));

        public static readonly DependencyProperty MouseLightProperty =
            DependencyProperty.Register("MouseLight", typeof(double), typeof(UiButtonExtend), new PropertyMetadata(1.0));

        /// <summary>
        /// Changes go to the virtual OnMouseOverColorChanged hook, which is empty here; derived
        /// classes can override it.
        /// </summary>
        public static readonly DependencyProperty MouseOverColorProperty =
      DependencyProperty.Register("MouseOverColor", typeof(Color?), typeof(UiButtonExtend), new PropertyMetadata(null, OnMouseOverColorChanged));

        public static readonly DependencyProperty MouseOverlayProperty =
      DependencyProperty.Register("MouseOverlay", typeof(double), typeof(UiButtonExtend), new PropertyMetadata(0.0));

        #endregion

        #region Public Constructors

        public UiButtonExtend()
        {
            MouseInput = new MouseInput(this, 10, 10, TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(1));
            MouseInput.Move += (s, e) =>
            {
                // Keeps only the horizontal part of the pointer position relative to the button
                // and pins Y to 1; a null relative position leaves AnchorPoint unchanged.
                if (e.RelativeEndingPosition != null) this.AnchorPoint = new Point(e.RelativeEndingPosition.Value.X, 1);
            };

            // Enabled and focus have no overridable change hooks here, so value-changed handlers
            // re-evaluate the chrome. These descriptor handlers hold a reference to this button,
            // so they are detached while it is unloaded and attached again when it loads, when the
            // chrome catches up with changes missed meanwhile.
            chromeStateChanged = (s, e) =>
            {
                // Enabled and focus changes fade over 400 ms, the same duration as mouse leave.
                this.DetermineChromeVisibility(400);
            };

            // FromProperty can return null, hence the guard; the handler is attached here and
            // again through SetChromeStateTracking on Loaded.
            var property = DependencyPropertyDescriptor.FromProperty(IsEnabledProperty, typeof(UiButtonExtend));
            if (property != null)
            {
                property.AddValueChanged(this, chromeStateChanged);
            }

            property = DependencyPropertyDescriptor.FromProperty(IsFocusedProperty, typeof(UiButtonExtend));
            if (property != null)
            {
                property.AddValueChanged(this, chromeStateChanged);
            }

            // Duration 0 applies the current state at once, without a fade.
            Loaded += (s, e) =>
            {
                SetChromeStateTracking(true);
                this.DetermineChromeVisibility(0);
            };
            Unloaded += (s, e) => SetChromeStateTracking(false);
        }

        /// <summary>
        /// Stored once so the exact same delegate can be removed later; a new lambda would not
        /// match for removal.
        /// </summary>
        private readonly EventHandler chromeStateChanged;

        /// <summary>
        /// Removing before adding keeps at most one attachment per property, so the constructor's
        /// attachment plus the first Loaded does not register the handler twice, nor do repeated
        /// Loaded events.
        /// </summary>
        private void SetChromeStateTracking(bool track)
        {
            foreach (DependencyProperty dp in new[] { IsEnabledProperty, IsFocusedProperty })
            {
                var property = DependencyPropertyDescriptor.FromProperty(dp, typeof(UiButtonExtend));
                if (property == null) continue;
                property.RemoveValueChanged(this, chromeStateChanged);
                if (track) property.AddValueChanged(this, chromeStateChanged);
            }
        }

        #endregion

        #region Public Properties

        public Point AnchorPoint
        {
            get { return (Point)GetValue(AnchorPointProperty); }
            set { SetValue(AnchorPointProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public double Flatness
        {
            get { return (double)GetValue(FlatnessProperty); }
            set { SetValue(FlatnessProperty, value); }
        }

        public double Gloss
        {
            get { return (double)GetValue(GlossProperty); }
            set { SetValue(GlossProperty, value); }
        }

        public double Glow
        {
            get { return (double)GetValue(GlowProperty); }
            set { SetValue(GlowProperty, value); }
        }

        public Thickness InnerBorderThickness
        {
            get { return (Thickness)GetValue(InnerBorderThicknessProperty); }
            set { SetValue(InnerBorderThicknessProperty, value); }
        }

        public bool IsHoverButton
        {
            get { return (bool)GetValue(IsHoverButtonProperty); }
            set { SetValue(IsHoverButtonProperty, value); }
        }

        public double MouseLight
        {
            get { return (double)GetValue(MouseLightProperty); }
            set { SetValue(MouseLightProperty, value); }
        }

        public Color? MouseOverColor
        {
            get { return (Color?)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }

        private static void OnMouseOverColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UiButtonExtend source = (UiButtonExtend)d;

            Color? oldMouseOverColor = (Color?)e.OldValue;
            Color? newMouseOverColor = source.MouseOverColor;
            source.OnMouseOverColorChanged(oldMouseOverColor, newMouseOverColor);
        }

        protected virtual void OnMouseOverColorChanged(Color? oldMouseOverColor, Color? newMouseOverColor)
        { }

        public double MouseOverlay
        {
            get { return (double)GetValue(MouseOverlayProperty); }
            set { SetValue(MouseOverlayProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type, so WPF looks up a default style and template
        /// keyed to UiButtonExtend rather than Button's.
        /// </summary>
        static UiButtonExtend()
        {
            FrameworkPropertyMetadata frameworkPropertyMetadata = new FrameworkPropertyMetadata(typeof(UiButtonExtend));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UiButtonExtend), frameworkPropertyMetadata);
        }

        /// <summary>
        /// Created in the constructor and not reassigned afterwards; callers may subscribe to its
        /// events too.
        /// </summary>
        public MouseInput MouseInput { get; private set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Checks run in priority order: disabled always hides, focus always shows, a hover button
        /// without the mouse hides, and everything else shows. Example: an enabled, unfocused hover
        /// button hides when the mouse leaves and shows on enter over 200 ms.
        /// </summary>
        protected void DetermineChromeVisibility(int speedInMilliseconds)
        {
            if (!IsEnabled) this.HideChrome(speedInMilliseconds);
            else if (IsFocused) this.ShowChrome(speedInMilliseconds);
            else if (IsHoverButton && !IsMouseOver) this.HideChrome(speedInMilliseconds);
            else this.ShowChrome(speedInMilliseconds);
        }

        /// <summary>
        /// Each named part is optional; GetTemplateChild returns null before the template is
        /// applied or when the template lacks the part, and that part is then skipped.
        /// </summary>
        protected void HideChrome(int speedInMilliseconds)
        {
            UIElement chrome = GetTemplateChild("BackgroundChrome") as UIElement;
            if (chrome != null)
            {
                // A fresh storyboard per call; begun on the same property, it replaces a still
                // running fade from the value reached so far, and by default holds Opacity at 0
                // after finishing, overriding local values.
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(new DoubleAnimation()
                  {
                      To = 0,
                      Duration = TimeSpan.FromMilliseconds(speedInMilliseconds)
                  });
                // Target and property are set on the storyboard, so its one DoubleAnimation child
                // inherits them; no From means the fade starts at the current opacity.
                Storyboard.SetTarget(storyboard, chrome);
                Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));
                storyboard.Begin();
            }

            chrome = GetTemplateChild("ForegroundChrome") as UIElement;
            if (chrome != null)
            {
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(new DoubleAnimation()
                  {
                      To = 0,
                      Duration = TimeSpan.FromMilliseconds(speedInMilliseconds)
                  });
                Storyboard.SetTarget(storyboard, chrome);
                Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));
                storyboard.Begin();
            }
        }

        /// <summary>
        /// Mirror of HideChrome animating both parts to opacity 1; the held end value keeps them
        /// fully visible afterwards.
        /// </summary>
        protected void ShowChrome(int speedInMilliseconds)
        {
            UIElement chrome = GetTemplateChild("BackgroundChrome") as UIElement;
            if (chrome != null)
            {
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(new DoubleAnimation()
                  {
                      To = 1,
                      Duration = TimeSpan.FromMilliseconds(speedInMilliseconds)
                  });
                Storyboard.SetTarget(storyboard, chrome);
                Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));
                storyboard.Begin();
            }

            chrome = GetTemplateChild("ForegroundChrome") as UIElement;
            if (chrome != null)
            {
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(new DoubleAnimation()
                  {
                      To = 1,
                      Duration = TimeSpan.FromMilliseconds(speedInMilliseconds)
                  });
                Storyboard.SetTarget(storyboard, chrome);
                Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));
                storyboard.Begin();
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Template parts exist only after this point, so the state is applied here with no fade;
        /// earlier calls found no parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            DetermineChromeVisibility(0);
        }

        /// <summary>
        /// Entering fades over 200 ms, half the 400 ms used for leave and state changes.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.DetermineChromeVisibility(200);
        }

        /// <summary>
        /// Leaving re-evaluates with a 400 ms fade; only a hover button that is enabled and
        /// unfocused ends up hidden by this.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            DetermineChromeVisibility(400);
        }

        #endregion
    }
}
