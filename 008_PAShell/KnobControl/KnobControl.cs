/*
 * Draws a round dial with a needle and turns it when dragged. Pressing the left button records the
 * starting angle and captures the mouse. Each move while the mouse is captured sets Angle from the
 * pointer's position, and releasing the button ends the capture and reports the old and new
 * angles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace KnobControl
{
    /// <summary>
    /// A round dial: dragging turns it to the pointer's angle (0 to 360, clockwise from the top)
    /// and releasing it raises DialFinished with the angle before and after the turn.
    /// </summary>
    public class KnobControl : UserControl
    {
        /// <summary>
        /// AffectsRender makes every change of Angle, whether from a drag or a binding, run
        /// OnRender again.
        /// </summary>
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(KnobControl),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        private double _startAngle;

        public event RoutedPropertyChangedEventHandler<double> DialFinished;

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _startAngle = Angle;
            // Capturing keeps move and release events arriving after the pointer leaves the dial;
            // the pressed point itself turns the dial at once.
            CaptureMouse();
            Turn(e.GetPosition(this));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsMouseCaptured)
                Turn(e.GetPosition(this));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A release with no earlier press on this control, such as one after the capture was
            // lost, raises no event.
            if (!IsMouseCaptured)
                return;
            ReleaseMouseCapture();
            if (DialFinished != null)
                DialFinished(this, new RoutedPropertyChangedEventArgs<double>(_startAngle, Angle));
        }

        private void Turn(Point p)
        {
            // Atan2 takes the x offset first and the upward offset second, so 0 points up and
            // angles grow clockwise: on a 100 by 100 dial, the point (100, 50) gives Atan2(50, 0)
            // = 90 and the point (50, 100) gives Atan2(0, -50) = 180.
            double angle = Math.Atan2(p.X - ActualWidth / 2, ActualHeight / 2 - p.Y) * 180 / Math.PI;
            // Atan2 yields values from -180 to 180; adding 360 and taking the remainder maps -90
            // to 270 and leaves 90 at 90.
            Angle = (angle + 360) % 360;
        }

        protected override void OnRender(DrawingContext dc)
        {
            Point center = new Point(ActualWidth / 2, ActualHeight / 2);
            double radius = Math.Min(ActualWidth, ActualHeight) / 2;
            dc.DrawEllipse(Brushes.WhiteSmoke, new Pen(Brushes.Gray, 1), center, radius, radius);
            double rad = Angle * Math.PI / 180;
            // Sine for x and minus cosine for y follow the same convention as Turn, so 0 draws the
            // needle up and 90 draws it to the right.
            dc.DrawLine(new Pen(Brushes.Black, 2), center,
                        new Point(center.X + Math.Sin(rad) * radius, center.Y - Math.Cos(rad) * radius));
        }
    }
}
