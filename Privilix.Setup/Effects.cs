using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Privilix.Setup;

/// <summary>
/// The setup window's motion: entrances, pops, the poster scenes' loops and the ring's moves. With
/// Windows' animations off nothing moves: each property is put straight at its resting value.
/// </summary>
internal static class Effects
{
    public static readonly IEasingFunction Out = Frozen(new CubicEase { EasingMode = EasingMode.EaseOut });
    public static readonly IEasingFunction InOut = Frozen(new CubicEase { EasingMode = EasingMode.EaseInOut });
    private static readonly IEasingFunction Spring = Frozen(new BackEase { Amplitude = 0.4, EasingMode = EasingMode.EaseOut });

    /// <summary>False when "Animation effects" is off in Windows' settings.</summary>
    public static bool Motion => SystemParameters.ClientAreaAnimation;

    public static SolidColorBrush CreateFrozenBrush(Color color, double opacity = 1)
    {
        var brush = new SolidColorBrush(color) { Opacity = opacity };
        brush.Freeze();
        return brush;
    }

    /// <summary>The element's scale, move and spin, centred on it; made once and reused after.</summary>
    public static (ScaleTransform scale, TranslateTransform move, RotateTransform spin) GetTransforms(UIElement element)
    {
        if (element.RenderTransform is TransformGroup { Children: [ScaleTransform s, RotateTransform r, TranslateTransform t] })
            return (s, t, r);
        var (scale, spin, move) = (new ScaleTransform(), new RotateTransform(), new TranslateTransform());
        element.RenderTransform = new TransformGroup { Children = { scale, spin, move } };
        element.RenderTransformOrigin = new Point(0.5, 0.5);
        return (scale, move, spin);
    }

    /// <summary>
    /// A scene's endless loop through <paramref name="keys"/> (seconds into the period, value),
    /// straight from one to the next. <paramref name="at"/> is the moment of the loop the poster
    /// holds still when nothing may move (taken within the period).
    /// </summary>
    public static void Loop(IAnimatable target, DependencyProperty property, double period, double at, params (double At, double Value)[] keys)
    {
        if (!Motion)
        {
            ((DependencyObject)target).SetValue(property, ValueAt(keys, at % period));
            return;
        }
        var loop = new DoubleAnimationUsingKeyFrames { Duration = TimeSpan.FromSeconds(period), RepeatBehavior = RepeatBehavior.Forever };
        foreach (var (time, value) in keys)
            loop.KeyFrames.Add(new LinearDoubleKeyFrame(value, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(time))));
        target.BeginAnimation(property, loop);
    }

    /// <summary>Fades in while sliding the last stretch from (<paramref name="fromX"/>, <paramref name="fromY"/>).</summary>
    public static void Enter(UIElement element, int delayMs, double fromX, double fromY, int durationMs)
    {
        var (_, move, _) = GetTransforms(element);
        FromTo(element, UIElement.OpacityProperty, 0, 1, durationMs, Out, delayMs);
        FromTo(move, TranslateTransform.XProperty, fromX, 0, durationMs, Out, delayMs);
        FromTo(move, TranslateTransform.YProperty, fromY, 0, durationMs, Out, delayMs);
    }

    /// <summary>Grows from <paramref name="fromScale"/> with a small spring, fading in on the way.</summary>
    public static void Pop(UIElement element, int delayMs, double fromScale, int durationMs)
    {
        var (scale, _, _) = GetTransforms(element);
        FromTo(scale, ScaleTransform.ScaleXProperty, fromScale, 1, durationMs, Spring, delayMs);
        FromTo(scale, ScaleTransform.ScaleYProperty, fromScale, 1, durationMs, Spring, delayMs);
        FromTo(element, UIElement.OpacityProperty, 0, 1, durationMs / 2, Out, delayMs);
    }

    /// <summary>
    /// One move that holds <paramref name="from"/> through the delay (so nothing shows its end
    /// early), then eases to <paramref name="to"/> and stays there.
    /// </summary>
    public static void FromTo(IAnimatable target, DependencyProperty property, double from, double to, int durationMs, IEasingFunction ease, int delayMs = 0)
    {
        if (!Motion)
        {
            ((DependencyObject)target).SetValue(property, to);
            return;
        }
        var delay = TimeSpan.FromMilliseconds(delayMs);
        var move = new DoubleAnimationUsingKeyFrames();
        move.KeyFrames.Add(new DiscreteDoubleKeyFrame(from, KeyTime.FromTimeSpan(TimeSpan.Zero)));
        move.KeyFrames.Add(new DiscreteDoubleKeyFrame(from, KeyTime.FromTimeSpan(delay)));
        move.KeyFrames.Add(new EasingDoubleKeyFrame(to, KeyTime.FromTimeSpan(delay + TimeSpan.FromMilliseconds(durationMs)), ease));
        target.BeginAnimation(property, move);
    }

    /// <summary>
    /// Eases from the value shown now to <paramref name="to"/>. The target is also the property's
    /// own value, so a later plain set (the ring's reset to 0) is not hidden by a held animation.
    /// </summary>
    public static void AnimateTo(IAnimatable target, DependencyProperty property, double to, int durationMs)
    {
        var element = (DependencyObject)target;
        var from = (double)element.GetValue(property);
        element.SetValue(property, to);
        if (Motion)
            target.BeginAnimation(property, new DoubleAnimation(from, to, TimeSpan.FromMilliseconds(durationMs)) { EasingFunction = Out, FillBehavior = FillBehavior.Stop });
    }

    /// <summary>The keyframes' value at <paramref name="time"/>, straight between neighbours.</summary>
    private static double ValueAt((double At, double Value)[] keys, double time)
    {
        var before = keys[0];
        foreach (var key in keys)
        {
            if (key.At >= time)
                return key.At == before.At ? key.Value
                    : before.Value + (key.Value - before.Value) * (time - before.At) / (key.At - before.At);
            before = key;
        }
        return before.Value;
    }

    private static IEasingFunction Frozen(EasingFunctionBase ease)
    {
        ease.Freeze();
        return ease;
    }
}
