/*
 * Computes one colour for data binding from up to two inputs: Color1 alone, or Color1 run through
 * the Gradient extension with Color2 at Offset, then optionally through Opacity with ColorOpacity.
 * Each of the four dependency properties routes its change through a static callback to a virtual
 * instance hook that raises PropertyChanged for BindableColor, so bound targets re-read the
 * computed result. Nothing is cached; every read recomputes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace WelneTro.Theme.Helper
{
  public class TwoColorBlend : FrameworkElement, INotifyPropertyChanged
  {
    #region Dependency Properties

    /// <summary>
    /// Default Color1 is opaque mid-grey, so BindableColor has a colour before anything is set.
    /// </summary>
    public static readonly DependencyProperty Color1Property =
DependencyProperty.Register("Color1", typeof(Color), typeof(TwoColorBlend), new PropertyMetadata(Color.FromArgb(255, 128, 128, 128), OnColor1Changed));

    /// <summary>
    /// Color2 and ColorOpacity default to null, which makes BindableColor skip that step.
    /// </summary>
    public static readonly DependencyProperty Color2Property =
        DependencyProperty.Register("Color2", typeof(Color?), typeof(TwoColorBlend), new PropertyMetadata(null, OnColor2Changed));

    public static readonly DependencyProperty ColorOpacityProperty =
        DependencyProperty.Register("ColorOpacity", typeof(double?), typeof(TwoColorBlend), new PropertyMetadata(null, OnColorOpacityChanged));

    /// <summary>
    /// Offset is only read when Color2 is set; it is handed to Gradient as a float.
    /// </summary>
    public static readonly DependencyProperty OffsetProperty =
DependencyProperty.Register("Offset", typeof(double), typeof(TwoColorBlend), new PropertyMetadata(0.0, OnOffsetChanged));

    /// <summary>
    /// WPF calls this only after the value actually changed; the old value comes from the event
    /// args, the new one is re-read through the property, and both go to the overridable hook.
    /// </summary>
    private static void OnColor1Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      TwoColorBlend source = (TwoColorBlend)d;

      Color oldColor1 = (Color)e.OldValue;
      Color newColor1 = source.Color1;
      source.OnColor1Changed(oldColor1, newColor1);
    }

        /// <summary>
        /// An override that skips the base call stops BindableColor notifications for this
        /// property.
        /// </summary>
        protected virtual void OnColor1Changed(Color oldColor1, Color newColor1)
        {
            this.RaisePropertyChanged("BindableColor");
        }

        protected virtual void OnColor2Changed(Color? oldColor2, Color? newColor2)
        {
            this.RaisePropertyChanged("BindableColor");
        }

        private static void OnColor2Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TwoColorBlend source = (TwoColorBlend)d;

            Color? oldColor2 = (Color?)e.OldValue;
            Color? newColor2 = source.Color2;
            source.OnColor2Changed(oldColor2, newColor2);
        }

        protected virtual void OnColorOpacityChanged(double? oldColorOpacity, double? newColorOpacity)
        {
            this.RaisePropertyChanged("BindableColor");
        }

        private static void OnColorOpacityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TwoColorBlend source = (TwoColorBlend)d;

            double? oldColorOpacity = (double?)e.OldValue;
            double? newColorOpacity = source.ColorOpacity;
            source.OnColorOpacityChanged(oldColorOpacity, newColorOpacity);
        }

        protected virtual void OnOffsetChanged(double oldOffset, double newOffset)
        {
            this.RaisePropertyChanged("BindableColor");
        }

        private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TwoColorBlend source = (TwoColorBlend)d;

            Double oldOffset = (Double)e.OldValue;
            Double newOffset = source.Offset;
            source.OnOffsetChanged(oldOffset, newOffset);
        }

        /// <summary>
        /// Starts with a no-op handler so Invoke never meets null, even with no subscribers or
        /// after all of them unsubscribe.
        /// </summary>
        private PropertyChangedEventHandler dePropertyChanged = new PropertyChangedEventHandler((a, b) => { });
        protected void RaisePropertyChanged(string propertyName)
        {
            dePropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Explicit accessors store subscribers in the delegate above rather than a
        /// compiler-generated field.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { dePropertyChanged += value; }
            remove { dePropertyChanged -= value; }
        }

        /// <summary>
        /// Gets the bindable color.
        /// </summary>
        /// <value>The bindable color.</value>
        public virtual BindableColor BindableColor
        {
            get
            {
                Color resultingColor = this.Color1;

                // Example: Color1 red, Color2 blue, Offset 0.25 passes 0.25f to Gradient; with
                // Color2 null, Color1 is used unchanged.
                if (Color2 != null)
                {
                    resultingColor = resultingColor.Gradient((Color)Color2, Convert.ToSingle(Offset));
                }

                // ColorOpacity is applied after the blend, so it acts on the blended colour; the
                // result is wrapped with 1f as the second argument either way.
                if (ColorOpacity != null)
                {
                    return new BindableColor(resultingColor.Opacity(Convert.ToSingle(ColorOpacity.Value)), 1f);
                }
                return new BindableColor(resultingColor, 1f);
            }
        }

        public Color Color1
        {
            get { return (Color)GetValue(Color1Property); }
            set { SetValue(Color1Property, value); }
        }

        public Color? Color2
        {
            get { return (Color?)GetValue(Color2Property); }
            set { SetValue(Color2Property, value); }
        }

        public double? ColorOpacity
        {
            get { return (double?)GetValue(ColorOpacityProperty); }
            set { SetValue(ColorOpacityProperty, value); }
        }

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        #endregion
    }
}
