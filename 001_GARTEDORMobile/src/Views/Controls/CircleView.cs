/*
 * Draws a round frame. Any change of the fill or outline colour, or of either opacity, reruns
 * UpdateColors, which recomputes BackgroundColor and BorderColor from all four. Each layout pass
 * sets the corner radius to half the shorter side, which gives a circle when the view is square
 * and rounded ends when it is not.
 */
using System;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// Round frame: FillColor at InnerCoulorOpacity inside, OutlineColor at OuterCoulorOpacity
    /// around it.
    /// </summary>
    public class CircleView : Frame
    {
        public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CircleView), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((CircleView)bindable).UpdateColors());

        /// <summary>
        /// Declared with new to hide Frame's own OutlineColorProperty; a change here recolours the
        /// border through UpdateColors.
        /// </summary>
        public static new readonly BindableProperty OutlineColorProperty = BindableProperty.Create(nameof(OutlineColor), typeof(Color), typeof(CircleView), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((CircleView)bindable).UpdateColors());

        /// <summary>
        /// The opacities are plain fields, not bindable; 1 keeps each colour as given.
        /// </summary>
        double innerCoulorOpacity = 1;
        double outerCoulorOpacity = 1;

        public Color FillColor
        {
            get => (Color)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }

        public new Color OutlineColor
        {
            get => (Color)GetValue(OutlineColorProperty);
            set => SetValue(OutlineColorProperty, value);
        }

        public double InnerCoulorOpacity
        {
            get => innerCoulorOpacity;
            // Setting an opacity recolours at once, even when the value is the same.
            set { innerCoulorOpacity = value; UpdateColors(); }
        }

        public double OuterCoulorOpacity
        {
            get => outerCoulorOpacity;
            set { outerCoulorOpacity = value; UpdateColors(); }
        }

        /// <summary>
        /// Size and ring thickness of the pressed state, drawn by the platform.
        /// </summary>
        public double SelectedHeight { get; set; }

        public double SelectedThickness { get; set; }

        public CircleView()
        {
            HasShadow = false;
            Padding = 0;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Before the first layout the size is -1, which is no radius.
            if (width > 0 && height > 0)
                CornerRadius = (float)(Math.Min(width, height) / 2);
        }

        void UpdateColors()
        {
            BackgroundColor = Fade(FillColor, InnerCoulorOpacity);
            BorderColor = Fade(OutlineColor, OuterCoulorOpacity);
        }

        /// <summary>
        /// Color.Default is left as it is so the platform default still applies; any other colour
        /// has its alpha multiplied, e.g. an opaque colour at 0.5 becomes half transparent.
        /// </summary>
        static Color Fade(Color color, double opacity) => color.IsDefault ? color : color.MultiplyAlpha(opacity);
    }
}
