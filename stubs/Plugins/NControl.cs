// Stand-in for NControl (NControlView) and NGraphics (Point): a view that is told of touches; the base handles none.
using System.Collections.Generic;
using Xamarin.Forms;

namespace NGraphics
{
    public struct Point
    {
        public double X;
        public double Y;

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}

namespace NControl.Abstractions
{
    public class NControlView : ContentView
    {
        public virtual bool TouchesBegan(IEnumerable<NGraphics.Point> points) => false;

        public virtual bool TouchesCancelled(IEnumerable<NGraphics.Point> points) => false;

        public virtual bool TouchesEnded(IEnumerable<NGraphics.Point> points) => false;
    }
}
