/*
 * Animates a double-valued WPF dependency property from its current value to a target over a given
 * number of seconds, optionally calling a handler when the animation finishes, and can cancel such
 * animations.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace WelneTro.MapCtrl
{
    public static class ZoomPanAnimationHelper
    {
        /// <param name="animatableElement"></param>
        /// <param name="dependencyProperty"></param>
        /// <param name="toValue"></param>
        /// <param name="animationDurationSeconds"></param>
        public static void StartAnimation(UIElement animatableElement, DependencyProperty dependencyProperty, double toValue, double animationDurationSeconds)
        {

            StartAnimation(animatableElement, dependencyProperty, toValue, animationDurationSeconds, null);
        }
        /// <param name="animatableElement"></param>
        /// <param name="dependencyProperty"></param>
        /// <param name="toValue"></param>
        /// <param name="animationDurationSeconds"></param>
        /// <param name="completedEvent"></param>
        public static void StartAnimation(UIElement animatableElement, DependencyProperty dependencyProperty, double toValue, double animationDurationSeconds, EventHandler completedEvent)
        {
            // The property must hold a double or the unboxing cast throws; starting from the
            // current value keeps the change continuous when a running animation is replaced.
            double fromValue = (double)animatableElement.GetValue(dependencyProperty);

            DoubleAnimation newAnimation = new DoubleAnimation();
            newAnimation.From = fromValue;
            newAnimation.To = toValue;
            newAnimation.Duration = TimeSpan.FromSeconds(animationDurationSeconds);

            // The wrapper allows completedEvent to be null.
            newAnimation.Completed += delegate(object sender, EventArgs e)
            {
                if (completedEvent != null)
                    completedEvent(sender, e);
            };

            animatableElement.BeginAnimation(dependencyProperty, newAnimation);
        }
        /// <param name="animatableElement"></param>
        /// <param name="dependencyProperty"></param>
        public static void CancelAnimation(UIElement animatableElement, DependencyProperty dependencyProperty)
        {
            // A null timeline removes the property's animations, so it returns to its non-animated
            // value instead of holding the last animated one.
            animatableElement.BeginAnimation(dependencyProperty, null);
        }
    }
}
