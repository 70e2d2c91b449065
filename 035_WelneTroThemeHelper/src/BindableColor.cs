/*
 * Wraps a WPF color and a float blending level in a bindable object whose read-only properties
 * each compute a new derived color or brush on every read. Derived colors come from three routes:
 * HSV edits through HsvColor, blends against black, white or the color itself through
 * ColorExtensions.Blend, and opacity or special-color steps through other ColorExtensions calls.
 * The gradient brushes then use those derived colors as the outer stops of linear and radial
 * gradients around the base color. The mutable state is the color, the per-instance level and a
 * static multiplier that every instance shares and that scales the level on each read. Setting
 * Color or BlendingLevel raises PropertyChanged for every property, so bindings on any derived
 * value are told to refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Media;

namespace WelneTro.Theme.Helper
{
    //
    // Summary:
    //     Represents a bindable color with a blending level.
    public class BindableColor : INotifyPropertyChanged
    {
        /// <summary>
        /// Raw per-instance level, as given to the constructor or setter. Reads go through
        /// BlendingLevel, which scales it by GlobalBlendingLevelMultiplier, so this field and the
        /// public value differ whenever the multiplier is not 1.
        /// </summary>
        private float _blendingLevel;
        /// <summary>
        /// Base color that every derived property starts from. After construction only the Color
        /// setter changes it.
        /// </summary>
        private Color _color;
        /// <summary>
        /// Backing delegate for PropertyChanged. The constructor seeds it with an empty anonymous
        /// handler. No caller can hold a reference to that handler to remove it, so it stays in the
        /// invocation list after any later add or remove.
        /// </summary>
        private PropertyChangedEventHandler evPropertyChanged;

        //
        // Summary:
        //     Occurs when a property changes.
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free add. The handler is combined onto a snapshot of the field, and
            // CompareExchange publishes the result only if the field still holds that snapshot. If
            // another thread changed the field in between, CompareExchange returns the newer
            // value, the loop retries with it, and no concurrent subscription is lost.
            add
            {
                PropertyChangedEventHandler snapshot = null;
                PropertyChangedEventHandler current = evPropertyChanged;
                do
                {
                    snapshot = current;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Combine(snapshot, value);
                    // CompareExchange returns the value the field held before the call. Equality
                    // with the snapshot therefore means this thread's combined delegate was stored
                    // and the loop can end.
                    current = Interlocked.CompareExchange(ref evPropertyChanged, updated, snapshot);
                }
                while ((object)current != snapshot);
            }
            // Mirror of add, using Delegate.Remove with the same retry on a lost race. Removing a
            // handler that was never added leaves the list unchanged. If one handler was added
            // twice, Delegate.Remove takes out only its last occurrence, so the handler still
            // fires once.
            remove
            {
                PropertyChangedEventHandler snapshot = null;
                PropertyChangedEventHandler current = evPropertyChanged;
                do
                {
                    snapshot = current;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Remove(snapshot, value);
                    current = Interlocked.CompareExchange(ref evPropertyChanged, updated, snapshot);
                }
                while ((object)current != snapshot);
            }
        }

        /// <summary>
        /// Runs once before the type is first used, so the shared multiplier starts at 1. Levels
        /// are read unscaled until some caller assigns a different multiplier.
        /// </summary>
        static BindableColor()
        {
            GlobalBlendingLevelMultiplier = 1f;
        }

        //
        // Summary:
        //     Initializes a new instance of the BindableColor class.
        //
        // Parameters:
        //   color:
        //     The base color.
        //
        //   blendingLevel:
        //     The blending level.
        public BindableColor(Color color, float blendingLevel)
        {
            // The color is stored as given. The level is stored without a range check, so a
            // negative or above-one level is accepted and flows into every derived computation.
            _color = color;
            _blendingLevel = blendingLevel;
            // Because of this no-op handler, a freshly built instance never starts with an empty
            // invocation list when it raises notifications.
            evPropertyChanged = delegate
            {
            };
        }

        //
        // Summary:
        //     Raises the PropertyChanged event for every property.
        public void RaiseEveryPropertyChanged()
        {
            // Raises one notification per entry reported by the GetProperties extension, using
            // each ObjectProperty's Name. The notifications go out synchronously on the calling
            // thread, in the order that enumeration yields them.
            Action<ObjectProperty> action = delegate (ObjectProperty p)
            {
                RaisePropertyChanged(p.Name);
            };
            // The using block disposes the enumerator even if a handler throws partway through. A
            // throwing handler also stops the remaining notifications for this call.
            using (IEnumerator<ObjectProperty> enumerator = this.GetProperties().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ObjectProperty current = enumerator.Current;
                    action(current);
                }
            }
        }

        //
        // Summary:
        //     Raises the EvPropertyChanged event handler
        //
        // Parameters:
        //   propertyName:
        //     Name of the property.
        private void RaisePropertyChanged(string propertyName)
        {
            // Handlers run synchronously on the caller's thread. An exception from one handler
            // propagates to the setter or caller that triggered the notification.
            if (evPropertyChanged != null)
            {
                // A new PropertyChangedEventArgs is built for each name, so one
                // RaiseEveryPropertyChanged call allocates one per reported property.
                evPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        //
        // Summary:
        //     Gets the absolute hue.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor AbsoluteHue
        {
            // Keeps alpha, saturation and value, but replaces the hue with the effective blending
            // level. The level therefore picks a fixed hue position rather than shifting the
            // current one. With level 0.5 and multiplier 1, every base color maps to hue 0.5
            // whatever its own hue. The result carries the same effective level.
            get
            {
                // The HSV conversion runs once here, and its components are reused below instead
                // of converting again for each component.
                HsvColor hsvColor = HsvColor;
                HsvColor adjusted = new HsvColor(hsvColor.Alpha, BlendingLevel, hsvColor.Saturation, hsvColor.Value);
                return new BindableColor(adjusted.ToColor(), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the black natural light.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlackNaturalLight
        {
            // Works in two stages. First comes a soft-light blend against black at this level.
            // Then a normal blend against black is applied to that result, read through the
            // intermediate instance's own BlendingLevel getter. WhiteNaturalLight mirrors this
            // with white, and the natural-light brushes use the pair as their outer stops.
            get
            {
                return BlackSoftLight.BlackNormal;
            }
        }

        //
        // Summary:
        //     Gets the black normal.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlackNormal
        {
            get
            {
                // Blends the base color with black that has been passed through
                // ColorExtensions.Opacity at the effective level, using the Normal channel
                // algorithm. BlackOverlay and BlackSoftLight follow the same pattern and differ
                // from this only in the algorithm enum they pass.
                return new BindableColor(ColorExtensions.Blend(Color, ColorExtensions.Opacity(Colors.Black, BlendingLevel), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.Normal)), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the black overlay.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlackOverlay
        {
            get
            {
                // Dark stop of every overlay brush in this class, including ConcaveOverlayBrush,
                // ConvexOverlayBrush and all the overlay lighting brushes. Changing this formula
                // shifts all of them at once.
                return new BindableColor(ColorExtensions.Blend(Color, ColorExtensions.Opacity(Colors.Black, BlendingLevel), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.Overlay)), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the black softlight.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlackSoftLight
        {
            get
            {
                // Feeds the dark stop of the soft-light brushes and also the first stage of
                // BlackNaturalLight. An edit here therefore changes two families of brushes.
                return new BindableColor(ColorExtensions.Blend(Color, ColorExtensions.Opacity(Colors.Black, BlendingLevel), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.SoftLight)), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the disabled blending.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlendingDisabled
        {
            get
            {
                // Same color with a stored level of 0. Because the getter multiplies, its
                // effective level stays 0 whatever the global multiplier is. Every derived
                // property read from the result uses level 0; for example, its LowerOpacity passes
                // 1 to Opacity.
                return new BindableColor(Color, 0f);
            }
        }

        //
        // Summary:
        //     Gets or sets the blending level.
        //
        // Returns:
        //     The blending level.
        public float BlendingLevel
        {
            get
            {
                // The effective level is the stored level times the shared multiplier, recomputed
                // on each read. For example, stored 0.5 with multiplier 0.4 reads as 0.2, and
                // every derived property on this instance then works with 0.2.
                return _blendingLevel * GlobalBlendingLevelMultiplier;
            }
            set
            {
                // Stores the raw value, not the scaled one. The setter does not compare against
                // the old value, so assigning the same level again still raises every
                // notification.
                _blendingLevel = value;
                // Every derived color and brush depends on the level, so notifying all properties
                // is what keeps bindings to derived values in step with the new level.
                RaiseEveryPropertyChanged();
            }
        }

        //
        // Summary:
        //     Gets the blending level 1.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlendingLevel1
        {
            get
            {
                // Presets 1 through 9 and Max keep the base color and fix the stored level at
                // tenths from 0.1 to 1, ignoring this instance's own level. The effective level of
                // the result is that constant times the multiplier: this preset's 0.1 reads as
                // 0.05 under multiplier 0.5.
                return new BindableColor(Color, 0.1f);
            }
        }

        //
        // Summary:
        //     Gets the blending level 2.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlendingLevel2
        {
            get
            {
                // Stored level 0.2. Under the default multiplier of 1, Darken on the result scales
                // HSV value by 0.8.
                return new BindableColor(Color, 0.2f);
            }
        }

        //
        // Summary:
        //     Gets the blending level 3.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlendingLevel3
        {
            get
            {
                // Stored level 0.3. Under the default multiplier, LowerOpacity on the result
                // passes 0.7 to Opacity and RaiseOpacity passes 0.3.
                return new BindableColor(Color, 0.3f);
            }
        }

        //
        // Summary:
        //     Gets the blending level 4.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlendingLevel4
        {
            get
            {
                // Stored level 0.4. Under the default multiplier, RelativeHueForwards on the
                // result moves hue 0.7 to 1.1 % 1 = 0.1.
                return new BindableColor(Color, 0.4f);
            }
        }

        //
        // Summary:
        //     Gets the blending level 5.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlendingLevel5
        {
            get
            {
                // Stored level 0.5. This is the midpoint, where RaiseOpacity and LowerOpacity on
                // the result pass the same value, 0.5, under the default multiplier.
                return new BindableColor(Color, 0.5f);
            }
        }

        //
        // Summary:
        //     Gets the blending level 6.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlendingLevel6
        {
            get
            {
                // Stored level 0.6. Desaturate on the result keeps 40% of the saturation under the
                // default multiplier, so saturation 0.5 becomes 0.2.
                return new BindableColor(Color, 0.6f);
            }
        }

        //
        // Summary:
        //     Gets the blending level 7.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlendingLevel7
        {
            get
            {
                // Stored level 0.7. Under multiplier 0.5 the result's effective level reads as
                // 0.35.
                return new BindableColor(Color, 0.7f);
            }
        }

        //
        // Summary:
        //     Gets the blending level 8.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlendingLevel8
        {
            get
            {
                // Stored level 0.8. Brighten on the result builds its blend layer at HSV value 0.8
                // under the default multiplier.
                return new BindableColor(Color, 0.8f);
            }
        }

        //
        // Summary:
        //     Gets the blending level 9.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlendingLevel9
        {
            get
            {
                // Stored level 0.9. Darken on the result keeps only 10% of the HSV value under the
                // default multiplier, so value 0.6 becomes 0.06.
                return new BindableColor(Color, 0.9f);
            }
        }

        //
        // Summary:
        //     Gets the maximum blending level.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor BlendingLevelMax
        {
            get
            {
                // Stored level 1, so the effective level equals the multiplier itself. Under the
                // default multiplier, Darken on the result drives value to 0 and LowerOpacity
                // passes 0.
                return new BindableColor(Color, 1f);
            }
        }

        //
        // Summary:
        //     Gets the lighten overlay.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor Brighten
        {
            get
            {
                // Builds a copy of the color whose HSV value is replaced by the effective level,
                // keeping hue, saturation and alpha. The original color is then blended with that
                // layer using the Overlay algorithm. A low level gives a dark layer and a high
                // level a bright one; for example, level 0.8 gives a layer at value 0.8 whatever
                // the base's own value.
                HsvColor hsvColor = HsvColor;
                HsvColor baseValue = new HsvColor(hsvColor.Alpha, hsvColor.Hue, hsvColor.Saturation, BlendingLevel);
                return new BindableColor(ColorExtensions.Blend(Color, baseValue.ToColor(), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.Overlay)), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets or sets the color.
        //
        // Returns:
        //     The color.
        public Color Color
        {
            get
            {
                // Plain read of the stored color. Unlike BlendingLevel, nothing scales or converts
                // it.
                return _color;
            }
            set
            {
                // Replacing the color affects every derived value, so the setter notifies all
                // properties. It raises even when the new color equals the old one.
                _color = value;
                RaiseEveryPropertyChanged();
            }
        }

        //
        // Summary:
        //     Gets the complement color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor Complement
        {
            get
            {
                // Delegates the color math to ColorExtensions.Complement and carries the effective
                // level over to the new instance.
                return new BindableColor(ColorExtensions.Complement(Color), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the concave overlay brush.
        //
        // Returns:
        //     A LinearGradientBrush.
        public LinearGradientBrush ConcaveOverlayBrush
        {
            get
            {
                // Builds a vertical three-stop gradient. StartPoint (0,0) to EndPoint (0,1) in the
                // brush's default relative coordinates runs from the top edge to the bottom edge,
                // so BlackOverlay sits at the top, the base color at half height and WhiteOverlay
                // at the bottom. A new brush is built on every read, so a brush a caller already
                // holds does not follow later color changes.
                LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
                linearGradientBrush.StartPoint = new System.Windows.Point(0.0, 0.0);
                linearGradientBrush.EndPoint = new System.Windows.Point(0.0, 1.0);
                GradientStop startStop = new GradientStop();
                startStop.Color = BlackOverlay.Color;
                startStop.Offset = 0.0;
                linearGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                linearGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = WhiteOverlay.Color;
                endStop.Offset = 1.0;
                linearGradientBrush.GradientStops.Add(endStop);
                return linearGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the concave softlight brush.
        //
        // Returns:
        //     A LinearGradientBrush.
        public LinearGradientBrush ConcaveSoftLightBrush
        {
            get
            {
                // Same top-to-bottom layout as ConcaveOverlayBrush, but with the soft-light pair:
                // BlackSoftLight at the top edge, the base color at half height and WhiteSoftLight
                // at the bottom.
                LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
                linearGradientBrush.StartPoint = new System.Windows.Point(0.0, 0.0);
                linearGradientBrush.EndPoint = new System.Windows.Point(0.0, 1.0);
                GradientStop startStop = new GradientStop();
                startStop.Color = BlackSoftLight.Color;
                startStop.Offset = 0.0;
                linearGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                linearGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = WhiteSoftLight.Color;
                endStop.Offset = 1.0;
                linearGradientBrush.GradientStops.Add(endStop);
                return linearGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the convex overlay brush.
        //
        // Returns:
        //     A LinearGradientBrush.
        public LinearGradientBrush ConvexOverlayBrush
        {
            get
            {
                // Reverses the stop order of ConcaveOverlayBrush: WhiteOverlay at the top edge and
                // BlackOverlay at the bottom, with the base color in the middle. The concave and
                // convex brushes are vertical mirror images of each other.
                LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
                linearGradientBrush.StartPoint = new System.Windows.Point(0.0, 0.0);
                linearGradientBrush.EndPoint = new System.Windows.Point(0.0, 1.0);
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteOverlay.Color;
                startStop.Offset = 0.0;
                linearGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                linearGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackOverlay.Color;
                endStop.Offset = 1.0;
                linearGradientBrush.GradientStops.Add(endStop);
                return linearGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the convex softlight brush.
        //
        // Returns:
        //     A LinearGradientBrush.
        public LinearGradientBrush ConvexSoftLightBrush
        {
            get
            {
                // Soft-light counterpart of ConvexOverlayBrush: WhiteSoftLight at the top, the
                // base color at offset 0.5 and BlackSoftLight at the bottom.
                LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
                linearGradientBrush.StartPoint = new System.Windows.Point(0.0, 0.0);
                linearGradientBrush.EndPoint = new System.Windows.Point(0.0, 1.0);
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteSoftLight.Color;
                startStop.Offset = 0.0;
                linearGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                linearGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackSoftLight.Color;
                endStop.Offset = 1.0;
                linearGradientBrush.GradientStops.Add(endStop);
                return linearGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the darken overlay.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor Darken
        {
            get
            {
                // Scales HSV value by one minus the effective level. Value 0.8 with level 0.25
                // gives 0.6; level 0 leaves the color unchanged and level 1 drives value to 0. A
                // level above 1 makes the factor negative, and that product is passed to the
                // HsvColor constructor as is.
                HsvColor hsvColor = HsvColor;
                HsvColor adjusted = new HsvColor(hsvColor.Alpha, hsvColor.Hue, hsvColor.Saturation, hsvColor.Value * (1f - BlendingLevel));
                return new BindableColor(adjusted.ToColor(), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the desaturate overlay.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor Desaturate
        {
            get
            {
                // Same scaling as Darken, applied to saturation instead of value. Saturation 0.6
                // with level 0.5 gives 0.3, while hue, value and alpha stay as they were.
                HsvColor hsvColor = HsvColor;
                HsvColor adjusted = new HsvColor(hsvColor.Alpha, hsvColor.Hue, hsvColor.Saturation * (1f - BlendingLevel), hsvColor.Value);
                return new BindableColor(adjusted.ToColor(), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the desaturated color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor Desaturated
        {
            get
            {
                // Sets saturation to 0 regardless of the level, keeping hue, value and alpha. Here
                // the level is only carried over to the result.
                HsvColor hsvColor = HsvColor;
                HsvColor adjusted = new HsvColor(hsvColor.Alpha, hsvColor.Hue, 0f, hsvColor.Value);
                return new BindableColor(adjusted.ToColor(), BlendingLevel);
            }
        }
        /// <summary>
        /// Shared by every instance and applied on each read of BlendingLevel. Changing it raises
        /// no PropertyChanged on any instance, so existing bindings refresh only when an instance
        /// raises its own notifications, for example through RaiseEveryPropertyChanged.
        /// </summary>
        public static float GlobalBlendingLevelMultiplier { get; set; }

        //
        // Summary:
        //     Gets the HSV color.
        //
        // Returns:
        //     The HSV color.
        public HsvColor HsvColor
        {
            get
            {
                // Converted from Color through the ToHsvColor extension on every read. The
                // HSV-based properties copy it into a local once, so each of their getters
                // converts only once.
                return Color.ToHsvColor();
            }
        }

        //
        // Summary:
        //     Gets the invert.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor Invert
        {
            get
            {
                // Delegates the color math to ColorExtensions.Invert and keeps the effective level
                // on the result.
                return new BindableColor(ColorExtensions.Invert(Color), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the bottom left natural lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingBottomLeftNaturalLightBrush
        {
            get
            {
                // Radial gradient whose Center and GradientOrigin both sit at the bottom-left
                // corner of the bounds, so the stops spread outward from that corner.
                // WhiteNaturalLight is at the corner, the base color at half the radius and
                // BlackNaturalLight at the radius. With radius 1.4, the opposite corner, √2 ≈
                // 1.414 away in relative units, lands at offset about 1.01, just past the last
                // stop.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.0, 1.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.0, 1.0);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteNaturalLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackNaturalLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the bottom left overlay lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingBottomLeftOverlayBrush
        {
            get
            {
                // Same bottom-left origin as the natural-light version, but with radius 1.2 and
                // the overlay pair. The opposite corner lies at offset 1.414 / 1.2 ≈ 1.18. The
                // outer part of the diagonal, beyond offset 1, shows BlackOverlay extended by the
                // default Pad spread.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.0, 1.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.0, 1.0);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteOverlay.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackOverlay.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the bottom left softlight lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingBottomLeftSoftLightBrush
        {
            get
            {
                // Geometry matches LightingBottomLeftOverlayBrush (origin (0,1), radius 1.2). Only
                // the outer stops change, to the soft-light white and black.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.0, 1.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.0, 1.0);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteSoftLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackSoftLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the bottom natural lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingBottomNaturalLightBrush
        {
            get
            {
                // Origin at the middle of the bottom edge, (0.5,1), with radius 1.4. The top
                // corners lie √(0.25+1) ≈ 1.118 away, which is offset ≈ 0.80, so the
                // BlackNaturalLight stop at offset 1 is never fully reached inside the bounds.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.5, 1.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.5, 1.0);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteNaturalLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackNaturalLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the bottom overlay lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingBottomOverlayBrush
        {
            get
            {
                // Bottom-centre origin like the natural-light version, but with radius 1.2. The
                // top corners fall at 1.118 / 1.2 ≈ 0.93, so the top edge shades close to
                // BlackOverlay without quite reaching it.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.5, 1.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.5, 1.0);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteOverlay.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackOverlay.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the bottom right natural lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingBottomRightNaturalLightBrush
        {
            get
            {
                // Mirror of LightingBottomLeftNaturalLightBrush across the vertical axis. The
                // origin is the bottom-right corner (1,1), with radius 1.4, so the top-left corner
                // lands near offset 1.01.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(1.0, 1.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(1.0, 1.0);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteNaturalLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackNaturalLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the bottom right overlay lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingBottomRightOverlayBrush
        {
            get
            {
                // Bottom-right corner origin with radius 1.2. As in the bottom-left overlay brush,
                // the far corner sits at offset ≈ 1.18, beyond the BlackOverlay stop.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(1.0, 1.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(1.0, 1.0);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteOverlay.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackOverlay.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the bottom right softlight lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingBottomRightSoftLightBrush
        {
            get
            {
                // Same geometry as LightingBottomRightOverlayBrush, with WhiteSoftLight and
                // BlackSoftLight as the outer stops.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(1.0, 1.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(1.0, 1.0);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteSoftLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackSoftLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the bottom softlight lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingBottomSoftLightBrush
        {
            get
            {
                // Bottom-centre origin with radius 1.2, matching LightingBottomOverlayBrush. The
                // top corners reach offset ≈ 0.93 of the soft-light gradient.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.5, 1.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.5, 1.0);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteSoftLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackSoftLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the front natural lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingFrontNaturalLightBrush
        {
            get
            {
                // Centred at (0.5,0.5) with radius 1.4. The corners lie only √0.5 ≈ 0.707 away,
                // which is offset ≈ 0.505, so within the bounds the gradient runs from
                // WhiteNaturalLight at the centre to roughly the base color at the corners. The
                // dark stop falls outside the box.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.5, 0.5);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.5, 0.5);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteNaturalLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackNaturalLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the front overlay lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingFrontOverlayBrush
        {
            get
            {
                // Same centre and radius 1.4 as the front natural-light brush, with the overlay
                // pair. The corners again sit at offset ≈ 0.505, just past the base-color stop.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.5, 0.5);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.5, 0.5);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteOverlay.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackOverlay.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the front softlight lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingFrontSoftLightBrush
        {
            get
            {
                // Centred with radius 1.4, so only offsets up to ≈ 0.505 appear inside the bounds.
                // Within the box the visible range runs from WhiteSoftLight at the centre to about
                // the base color at the corners.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.5, 0.5);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.5, 0.5);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteSoftLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = WhiteSoftLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the left natural lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingLeftNaturalLightBrush
        {
            get
            {
                // Origin at the middle of the left edge, (0,0.5), with radius 1.4. The right edge
                // midpoint, at distance 1, lands at offset ≈ 0.71, and the right corners, at
                // distance 1.118, at ≈ 0.80.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.0, 0.5);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.0, 0.5);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteNaturalLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackNaturalLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the left overlay lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingLeftOverlayBrush
        {
            get
            {
                // Left-edge origin with radius 1.2. The right edge midpoint reaches offset ≈ 0.83
                // and the right corners ≈ 0.93, so the far side comes close to BlackOverlay.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.0, 0.5);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.0, 0.5);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteOverlay.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackOverlay.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the left softlight lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingLeftSoftLightBrush
        {
            get
            {
                // Same geometry as LightingLeftOverlayBrush (origin (0,0.5), radius 1.2), with the
                // soft-light outer stops.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.0, 0.5);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.0, 0.5);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteSoftLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackSoftLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the right natural lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingRightNaturalLightBrush
        {
            get
            {
                // Mirror of LightingLeftNaturalLightBrush. The origin is at the middle of the
                // right edge, (1,0.5), with radius 1.4, so the left corners fall at offset ≈ 0.80.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(1.0, 0.5);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(1.0, 0.5);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteNaturalLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackNaturalLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the right overlay lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingRightOverlayBrush
        {
            get
            {
                // Right-edge origin with radius 1.2. The left corners reach offset ≈ 0.93.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(1.0, 0.5);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(1.0, 0.5);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteOverlay.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackOverlay.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the right softlight lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingRightSoftLightBrush
        {
            get
            {
                // Same geometry as LightingRightOverlayBrush, with WhiteSoftLight and
                // BlackSoftLight as the outer stops.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(1.0, 0.5);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(1.0, 0.5);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteSoftLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackSoftLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the top left natural lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingTopLeftNaturalLightBrush
        {
            get
            {
                // Origin at the top-left corner, (0,0), with radius 1.4. The bottom-right corner,
                // √2 ≈ 1.414 away, lands at offset ≈ 1.01.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.0, 0.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.0, 0.0);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteNaturalLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackNaturalLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the top left overlay lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingTopLeftOverlayBrush
        {
            get
            {
                // Top-left corner origin with radius 1.4, whereas the other corner overlay brushes
                // use 1.2. Here the far corner lands at offset ≈ 1.01 rather than ≈ 1.18.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.0, 0.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.0, 0.0);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteOverlay.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackOverlay.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the top left softlight lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingTopLeftSoftLightBrush
        {
            get
            {
                // Top-left corner origin with radius 1.2. The bottom-right corner falls at offset
                // ≈ 1.18, beyond the BlackSoftLight stop.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.0, 0.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.0, 0.0);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteSoftLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackSoftLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the top natural lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingTopNaturalLightBrush
        {
            get
            {
                // Origin at the middle of the top edge, (0.5,0), with radius 1.4. The bottom
                // corners sit at offset ≈ 0.80.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.5, 0.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.5, 0.0);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteNaturalLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackNaturalLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the top overlay lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingTopOverlayBrush
        {
            get
            {
                // Top-centre origin with radius 1.4, matching the natural-light version rather
                // than the 1.2 used by LightingBottomOverlayBrush. The bottom corners reach offset
                // ≈ 0.80.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.5, 0.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.5, 0.0);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteOverlay.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackOverlay.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the top right natural lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingTopRightNaturalLightBrush
        {
            get
            {
                // Top-right corner origin, (1,0), with radius 1.4. The bottom-left corner lands
                // near offset 1.01.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(1.0, 0.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(1.0, 0.0);
                radialGradientBrush.RadiusX = 1.4;
                radialGradientBrush.RadiusY = 1.4;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteNaturalLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackNaturalLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the top right overlay lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingTopRightOverlayBrush
        {
            get
            {
                // Top-right corner origin with radius 1.2. The bottom-left corner falls at offset
                // ≈ 1.18, past the BlackOverlay stop.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(1.0, 0.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(1.0, 0.0);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteOverlay.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackOverlay.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the top right softlight lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingTopRightSoftLightBrush
        {
            get
            {
                // Same geometry as LightingTopRightOverlayBrush, with the soft-light outer stops.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(1.0, 0.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(1.0, 0.0);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteSoftLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackSoftLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the top softlight lighting brush.
        //
        // Returns:
        //     A RadialGradientBrush.
        public RadialGradientBrush LightingTopSoftLightBrush
        {
            get
            {
                // Top-centre origin with radius 1.2. The bottom corners reach offset ≈ 0.93.
                RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
                radialGradientBrush.Center = new System.Windows.Point(0.5, 0.0);
                radialGradientBrush.GradientOrigin = new System.Windows.Point(0.5, 0.0);
                radialGradientBrush.RadiusX = 1.2;
                radialGradientBrush.RadiusY = 1.2;
                GradientStop startStop = new GradientStop();
                startStop.Color = WhiteSoftLight.Color;
                startStop.Offset = 0.0;
                radialGradientBrush.GradientStops.Add(startStop);
                GradientStop middleStop = new GradientStop();
                middleStop.Color = Color;
                middleStop.Offset = 0.5;
                radialGradientBrush.GradientStops.Add(middleStop);
                GradientStop endStop = new GradientStop();
                endStop.Color = BlackSoftLight.Color;
                endStop.Offset = 1.0;
                radialGradientBrush.GradientStops.Add(endStop);
                return radialGradientBrush;
            }
        }

        //
        // Summary:
        //     Gets the lower opacity.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor LowerOpacity
        {
            get
            {
                // Passes one minus the effective level to Opacity. Level 0.3 passes 0.7, and level
                // 1 passes 0.
                return new BindableColor(ColorExtensions.Opacity(Color, 1f - BlendingLevel), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the normalized color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor Normalize
        {
            get
            {
                // Delegates the color math to ColorExtensions.Normalize and keeps the effective
                // level on the result.
                return new BindableColor(ColorExtensions.Normalize(Color), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the opaque color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor Opaque
        {
            get
            {
                // Passes a fixed 1 to Opacity regardless of the level. The level is only carried
                // over to the result.
                return new BindableColor(ColorExtensions.Opacity(Color, 1f), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the raise opacity.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor RaiseOpacity
        {
            get
            {
                // Passes the level to Opacity directly. RaiseOpacity and LowerOpacity therefore
                // pass complementary values that sum to 1: at level 0.3 this passes 0.3 and
                // LowerOpacity passes 0.7.
                return new BindableColor(ColorExtensions.Opacity(Color, BlendingLevel), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the readable text.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor ReadableText
        {
            get
            {
                // Delegates the color math to ColorExtensions.ReadableText and keeps the effective
                // level on the result.
                return new BindableColor(ColorExtensions.ReadableText(Color), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the relative backwards hue.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor RelativeHueBackwards
        {
            get
            {
                HsvColor hsvColor = HsvColor;
                // Subtracts the level from the hue and folds the result into [0,1). C#'s % keeps
                // the sign of the dividend, so a negative difference stays negative after the
                // first %; adding 1 and taking % again brings it back into range. Hue 0.1 with
                // level 0.3 gives −0.2, then −0.2, then 0.8, then 0.8. Hue 0.5 with level 0.2
                // gives 0.3, then 1.3, then 0.3.
                HsvColor adjusted = new HsvColor(hsvColor.Alpha, ((hsvColor.Hue - BlendingLevel) % 1f + 1f) % 1f, hsvColor.Saturation, hsvColor.Value);
                return new BindableColor(adjusted.ToColor(), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the relative forwards hue.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor RelativeHueForwards
        {
            get
            {
                HsvColor hsvColor = HsvColor;
                // A single % is enough when the hue and level are both non-negative: hue 0.9 with
                // level 0.3 gives 1.2 % 1 = 0.2. With a negative level the sum can be negative,
                // and % leaves it negative here.
                HsvColor adjusted = new HsvColor(hsvColor.Alpha, (hsvColor.Hue + BlendingLevel) % 1f, hsvColor.Saturation, hsvColor.Value);
                return new BindableColor(adjusted.ToColor(), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the saturate overlay.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor Saturate
        {
            get
            {
                HsvColor hsvColor = HsvColor;
                // Builds a layer with the same hue, value and alpha, but with its saturation set
                // to the effective level. The original color is then blended with that layer using
                // the Overlay algorithm, so a higher level gives a more saturated layer.
                HsvColor baseValue = new HsvColor(hsvColor.Alpha, hsvColor.Hue, BlendingLevel, hsvColor.Value);
                return new BindableColor(ColorExtensions.Blend(Color, baseValue.ToColor(), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.Overlay)), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the saturated color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor Saturated
        {
            get
            {
                HsvColor hsvColor = HsvColor;
                // Same as Saturate, except the layer's saturation is fixed at 1 regardless of the
                // level.
                HsvColor baseValue = new HsvColor(hsvColor.Alpha, hsvColor.Hue, 1f, hsvColor.Value);
                return new BindableColor(ColorExtensions.Blend(Color, baseValue.ToColor(), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.Overlay)), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the self multiply.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor SelfMultiply
        {
            get
            {
                // Blends the color with a copy of itself passed through Opacity at the effective
                // level, using the Multiply algorithm.
                return new BindableColor(ColorExtensions.Blend(Color, ColorExtensions.Opacity(Color, BlendingLevel), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.Multiply)), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the self screen.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor SelfScreen
        {
            get
            {
                // Same pairing as SelfMultiply (the color and its own copy at the level's
                // opacity), but using the Screen algorithm.
                return new BindableColor(ColorExtensions.Blend(Color, ColorExtensions.Opacity(Color, BlendingLevel), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.Screen)), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the solid color brush.
        //
        // Returns:
        //     A SolidColorBrush.
        public SolidColorBrush SolidColorBrush
        {
            get
            {
                // A new brush is created on each read and holds the color at that moment. It does
                // not follow later changes to this instance.
                SolidColorBrush solidColorBrush = new SolidColorBrush();
                solidColorBrush.Color = Color;
                return solidColorBrush;
            }
        }

        //
        // Summary:
        //     Gets the special caution color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor SpecialColorCaution
        {
            get
            {
                // Passes the base color, SpecialColors.Caution and the effective level to
                // ColorExtensions.Gradient. The six special-color properties differ only in which
                // SpecialColors member they pass.
                return new BindableColor(ColorExtensions.Gradient(Color, SpecialColors.Caution, BlendingLevel), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the special critical color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor SpecialColorCritical
        {
            get
            {
                // Same Gradient call as SpecialColorCaution, but with SpecialColors.Critical as
                // the second color.
                return new BindableColor(ColorExtensions.Gradient(Color, SpecialColors.Critical, BlendingLevel), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the special data bound color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor SpecialColorDataBound
        {
            get
            {
                // Same Gradient call, with SpecialColors.DataBound as the second color.
                return new BindableColor(ColorExtensions.Gradient(Color, SpecialColors.DataBound, BlendingLevel), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the special information color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor SpecialColorInformation
        {
            get
            {
                // Same Gradient call, with SpecialColors.Information as the second color.
                return new BindableColor(ColorExtensions.Gradient(Color, SpecialColors.Information, BlendingLevel), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the special initialized color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor SpecialColorInitialize
        {
            get
            {
                // Same Gradient call, with SpecialColors.Initialize as the second color.
                return new BindableColor(ColorExtensions.Gradient(Color, SpecialColors.Initialize, BlendingLevel), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the special success color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor SpecialColorSuccess
        {
            get
            {
                // Same Gradient call, with SpecialColors.Success as the second color.
                return new BindableColor(ColorExtensions.Gradient(Color, SpecialColors.Success, BlendingLevel), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the string.
        //
        // Returns:
        //     The string.
        public string String
        {
            get
            {
                // Uses WPF Color.ToString, which formats an sRGB color as #AARRGGBB hex; opaque
                // red, for example, reads #FFFF0000. The string is recomputed on each read.
                return Color.ToString();
            }
        }

        //
        // Summary:
        //     Gets the transparent color.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor Transparent
        {
            get
            {
                // Passes 0 to Opacity regardless of the level. The level is only carried over to
                // the result.
                return new BindableColor(ColorExtensions.Opacity(Color, 0f), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the white natural lighting.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor WhiteNaturalLight
        {
            get
            {
                // Two stages, mirroring BlackNaturalLight. A soft-light blend against white is
                // applied first, then a normal blend against white on that intermediate. This is
                // the outer white stop of every natural-light brush.
                return WhiteSoftLight.WhiteNormal;
            }
        }

        //
        // Summary:
        //     Gets the white normal.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor WhiteNormal
        {
            get
            {
                // Blends the base color with white passed through Opacity at the effective level,
                // using the Normal algorithm. This is the white counterpart of BlackNormal and the
                // second stage of WhiteNaturalLight.
                return new BindableColor(ColorExtensions.Blend(Color, ColorExtensions.Opacity(Colors.White, BlendingLevel), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.Normal)), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the white overlay.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor WhiteOverlay
        {
            get
            {
                // Light stop of every overlay brush, including ConcaveOverlayBrush,
                // ConvexOverlayBrush and all the overlay lighting brushes.
                return new BindableColor(ColorExtensions.Blend(Color, ColorExtensions.Opacity(Colors.White, BlendingLevel), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.Overlay)), BlendingLevel);
            }
        }

        //
        // Summary:
        //     Gets the white softlight.
        //
        // Returns:
        //     A BindableColor.
        public BindableColor WhiteSoftLight
        {
            get
            {
                // Light stop of the soft-light brushes and the first stage of WhiteNaturalLight,
                // so an edit here changes both brush families.
                return new BindableColor(ColorExtensions.Blend(Color, ColorExtensions.Opacity(Colors.White, BlendingLevel), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.SoftLight)), BlendingLevel);
            }
        }
    }

}
