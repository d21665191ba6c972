/*
 * Builds a tappable 76 by 76 quick-action button: a tinted circle with an SVG icon drawn over it.
 * The icon's source is bound to "ImagePath" on the inherited BindingContext, and the circle and
 * icon colours track the "NavBarTextColor" resource. A touch shrinks and dims the control.
 * Releasing or cancelling the touch restores it, and only a release runs Command with
 * CommandParameter, and only when CanExecute allows it.
 */
using GARTEDOR.Mobile.Views.Controls.ContentViews;
using GARTEDOR.Mobile.Views.Converters;
using NControl.Abstractions;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    public class QuickActionItem : NControlView
    {
        /// <summary>
        /// Length in milliseconds of each fade and scale animation.
        /// </summary>
        private const int animationDuration = 65;

        private Easing easing = Easing.CubicInOut;

        public QuickActionItem()
        {
            // The "NavBarTextColor" entry must be present in the application resources and hold a
            // Color for this cast to succeed; it only supplies starting values.
            var circleColor = (Color) Application.Current.Resources["NavBarTextColor"];
            var circle = new CircleView
            {
                WidthRequest = 76,
                HeightRequest = 76,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FillColor = circleColor,
                OutlineColor = circleColor,
                InnerCoulorOpacity = 0.07,
                OuterCoulorOpacity = 0.4,
                SelectedHeight = 26,
                SelectedThickness = 2
            };
            // Dynamic resources make the circle follow later changes to the resource, replacing
            // the fixed colours set above.
            circle.SetDynamicResource(CircleView.FillColorProperty, "NavBarTextColor");
            circle.SetDynamicResource(CircleView.OutlineColorProperty, "NavBarTextColor");

            var image = new SvgImageView
            {
                HasTint = true,
                TintColor = circleColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            image.SetDynamicResource(SvgImageView.TintColorProperty, "NavBarTextColor");
            // The path is resolved against this control's BindingContext, so each item shows the
            // image of the object it is bound to.
            image.SetBinding(SvgImageView.SourceProperty, new Binding("ImagePath", converter: new SvgPathToStyleConverter()));

            var content = new ContentView
            {
                WidthRequest = 76,
                HeightRequest = 76,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = image
            };

            // Both children share the grid's single cell, so the icon is layered on top of the
            // circle.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { circle, content }
            };
            this.Content = grid;
        }


        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set
            {
                // Skips the store and the change notification when the value is already set.
                if (Equals(Command, value))
                {
                    return;
                }
                SetValue(CommandProperty, value);
                OnPropertyChanged();
            }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set
            {
                if (Equals(CommandParameter, value))
                {
                    return;
                }
                SetValue(CommandParameterProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The callback assigns through the setter, which then finds the value already stored and
        /// returns, so the callback and the setter do not recurse.
        /// </summary>
        public static BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(QuickActionItem), null, propertyChanged: (bindable, oldValue, newValue) =>
        {
            (bindable as QuickActionItem).Command = (ICommand)newValue;
        });

        public static BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(QuickActionItem), null, propertyChanged: (bindable, oldValue, newValue) =>
        {
            (bindable as QuickActionItem).CommandParameter = newValue;
        });


        public override bool TouchesBegan(IEnumerable<NGraphics.Point> points)
        {
            base.TouchesBegan(points);

            // Fade and scale run together, giving a pressed look until the touch ends or is
            // cancelled.
            this.FadeTo(0.5, animationDuration, easing);
            this.ScaleTo(0.9, animationDuration, easing);

            return true;
        }

        public override bool TouchesCancelled(IEnumerable<NGraphics.Point> points)
        {
            base.TouchesCancelled(points);

            // A cancelled touch only restores the look and never runs the command.
            this.FadeTo(1, animationDuration, easing);
            this.ScaleTo(1, animationDuration, easing);

            return true;
        }

        public override bool TouchesEnded(IEnumerable<NGraphics.Point> points)
        {
            base.TouchesEnded(points);

            this.FadeTo(1, animationDuration, easing);
            this.ScaleTo(1, animationDuration, easing);


            // CanExecute is checked at release time with the current parameter, not when the touch
            // began.
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                // Execute is posted to the main thread rather than run inline, so it runs after
                // this touch handler returns.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Command.Execute(CommandParameter);
                });

            }

            return true;
        }
    }
}
