/*
 * Base class for the setup window's animated scenes. Build points the scene at a canvas and theme,
 * clears the canvas, lays down drifting background bubbles and then calls the subclass's Compose.
 * Compose adds its own elements through Add, Tick and Bar. Because the bubbles are added first,
 * everything Compose adds draws on top of them. Compose reads Canvas and Theme, so it depends on
 * Build having set them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Privilix.Setup;

/// The three poster animations of the setup window.
internal abstract class Scene
{
    protected static readonly Color White = Colors.White;
    protected static readonly Color Indigo = Theme.C("#3730A3");
    protected static readonly Color Maroon = Theme.C("#8A1538");
    protected static readonly Color Green = Theme.C("#15803D");
    protected static readonly Color GreenBright = Theme.C("#4ADE80");

    /// <summary>
    /// Until Build runs, these hold a detached canvas and the current theme.
    /// </summary>
    protected Canvas Canvas { get; private set; } = new();
    protected Theme Theme { get; private set; } = Theme.Current;

    public void Build(Canvas canvas, Theme theme)
    {
        Canvas = canvas;
        Theme = theme;
        // Clearing first lets Build run again on the same canvas without stacking a second set of
        // elements.
        canvas.Children.Clear();
        Bubbles();
        Compose();
    }

    /// <summary>
    /// Adds four faint circles (6% white), placed partly off the canvas, each bobbing vertically
    /// and horizontally.
    /// </summary>
    private void Bubbles()
    {
        (double X, double Y, double R, double Float)[] defs = { (-40, 40, 120, 18), (250, -30, 90, 14), (220, 300, 150, 22), (-20, 420, 80, 12) };
        for (var i = 0; i < defs.Length; i++)
        {
            var (x, y, r, floatPx) = defs[i];
            var bubble = new Ellipse { Width = r * 2, Height = r * 2, Fill = Effects.CreateFrozenBrush(White, 0.06) };
            Canvas.SetLeft(bubble, x);
            Canvas.SetTop(bubble, y);
            Canvas.Children.Add(bubble);
            // dur is an int, so dur / 2 truncates: bubble 0 (dur 9) peaks at time 4, not 4.5. The
            // horizontal loop runs 1.3 times longer (11.7 for bubble 0), so the two motions drift
            // out of step instead of tracing a fixed path.
            var dur = 9 + i * 2;
            var move = Effects.GetTransforms(bubble).move;
            Effects.Loop(move, TranslateTransform.YProperty, dur, 0,
                (0, 0), (dur / 2, floatPx), (dur, 0));
            Effects.Loop(move, TranslateTransform.XProperty, dur * 1.3, 0,
                (0, 0), (dur * 0.65, -floatPx * 0.6), (dur * 1.3, 0));
        }
    }

    /// <summary>
    /// Places the element by its top-left corner and returns it, so a caller can add and keep an
    /// element in one expression.
    /// </summary>
    protected T Add<T>(T element, double x, double y) where T : UIElement
    {
        Canvas.SetLeft(element, x);
        Canvas.SetTop(element, y);
        Canvas.Children.Add(element);
        return element;
    }

    /// A checkmark: a filled disc with a white tick.
    protected static Border Tick(double size, Color fill)
    {
        // Stretch.None keeps the small path at its drawn size, centred within the disc whatever
        // size is passed.
        var tick = new Path
        {
            Data = Geometry.Parse("M 0,5 L 4,9 L 12,1"),
            Stroke = Effects.CreateFrozenBrush(White), StrokeThickness = 2.4,
            StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, StrokeLineJoin = PenLineJoin.Round,
            Width = 13, Height = 10, Stretch = Stretch.None,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
        };
        // A corner radius of half the size turns the square border into a circle.
        return new Border
        {
            Width = size, Height = size, CornerRadius = new CornerRadius(size / 2), Background = Effects.CreateFrozenBrush(fill), BorderBrush = Effects.CreateFrozenBrush(White), BorderThickness = new Thickness(2),
            Child = tick,
        };
    }

    /// A rounded line placeholder.
    protected static Rectangle Bar(double w, double h, Color c, double opacity = 1) => new()
    {
        Width = w, Height = h, RadiusX = h / 2, RadiusY = h / 2,
        Fill = Effects.CreateFrozenBrush(c, opacity), HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
    };

    /// <summary>
    /// Build calls this after drawing the bubbles; each subclass adds and animates its elements
    /// here.
    /// </summary>
    protected abstract void Compose();
}
