/*
 * Draws a progress ring as a WPF element: a full track circle, then a thick round-capped stroke
 * from twelve o'clock clockwise, covering the share of the circle that Value gives. All three
 * properties redraw the element when set, so an animated Value repaints the arc on each frame.
 */
using System.Windows;
using System.Windows.Media;

namespace Privilix.Setup;

/// <summary>The progress ring: a track circle with an arc over it from the top, clockwise, for Value 0..1.</summary>
public sealed class Ring : FrameworkElement
{
    private const double Thickness = 10;

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(Ring),
        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
    public static readonly DependencyProperty TrackProperty = DependencyProperty.Register(nameof(Track), typeof(Brush), typeof(Ring),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
    public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill), typeof(Brush), typeof(Ring),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public Brush Track { get => (Brush)GetValue(TrackProperty); set => SetValue(TrackProperty, value); }
    public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }

    protected override void OnRender(DrawingContext drawing)
    {
        // The pen's stroke is centred on the radius, so taking off its thickness keeps it inside
        // the shorter side: 60 by 80 gives radius 25, and 25 plus half of 10 reaches the edge at
        // 30.
        var radius = (Math.Min(ActualWidth, ActualHeight) - Thickness) / 2;
        if (radius <= 0) return;
        var center = new Point(ActualWidth / 2, ActualHeight / 2);
        drawing.DrawEllipse(null, new Pen(Track, Thickness), center, radius, radius);

        // Out-of-range values clamp: 1.2 draws the full ring, and a negative one draws only the
        // track.
        var value = Math.Clamp(Value, 0, 1);
        var pen = new Pen(Fill, Thickness) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round };
        if (value >= 1)
        {
            drawing.DrawEllipse(null, pen, center, radius, radius);
        }
        else if (value > 0)
        {
            // An arc cannot end where it starts, so a full ring is the circle above.
            var angle = value * 2 * Math.PI;
            var start = new Point(center.X, center.Y - radius);
            // Screen y grows downward, so sine for x and minus cosine for y go clockwise from the
            // top: 0.25 ends at three o'clock.
            var end = new Point(center.X + Math.Sin(angle) * radius, center.Y - Math.Cos(angle) * radius);
            var figure = new PathFigure { StartPoint = start };
            // Past half the larger arc is needed; without the flag, 0.75 would draw the short
            // 90-degree arc to the same point.
            figure.Segments.Add(new ArcSegment(end, new Size(radius, radius), 0, value > 0.5, SweepDirection.Clockwise, true));
            drawing.DrawGeometry(null, pen, new PathGeometry([figure]));
        }
    }
}
