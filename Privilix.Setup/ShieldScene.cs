/*
 * Animates devices joining a protected network around a locked shield. Seven dots on a circle link
 * to the centre and send packets inward, rings pulse outward behind the shield, and a padlock's
 * shackle closes and reopens. The links, rings, shield and lock all centre on (180, 200). The
 * order of Add calls sets stacking, so the shield and lock, added last, cover the inner ends of
 * the links, the packets and the rings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Privilix.Setup;

internal sealed class ShieldScene : Scene
{
    protected override void Compose()
    {
        // devices joining a private network
        for (var i = 0; i < 7; i++)
        {
            // Seven points are spaced 360/7 degrees apart and rotated so the first sits at -76
            // degrees. For i = 0 on a radius of 140, this gives roughly (214, 64), just right of
            // the top.
            var a = ((i * 360.0 / 7) - 90 + 14) * Math.PI / 180;
            var x = 180 + Math.Cos(a) * 140;
            var y = 200 + Math.Sin(a) * 140;
            var link = new Line { X1 = x, Y1 = y, X2 = 180, Y2 = 200, Stroke = Effects.CreateFrozenBrush(White, 0.16), StrokeThickness = 2 };
            Canvas.Children.Add(link);
            var dot = new Ellipse { Width = 14, Height = 14, Fill = Effects.CreateFrozenBrush(White, 0.85) };
            Add(dot, x - 7, y - 7);
            Effects.Pop(dot, 200 + i * 90, 0.6, 520);
            var packet = new Ellipse { Width = 8, Height = 8, Fill = Effects.CreateFrozenBrush(GreenBright) };
            Add(packet, x - 4, y - 4);
            var move = Effects.GetTransforms(packet).move;
            // Periods 2.2, 2.55 and 2.9 repeat every three devices, and starts are spread by 0.31,
            // so packets don't arrive together.
            var period = 2.2 + (i % 3) * 0.35;
            var delay = i * 0.31;
            // Packets travel 60% of the way inward (84 of 140) and stop short of the centre.
            var dx = (180 - x) * 0.6;
            var dy = (200 - y) * 0.6;
            // Math.Min keeps keyframe times within the period. For i = 6 the period is 2.2 and the
            // delay 1.86, so the move end at 3.16 becomes 2.2 and the packet's trip is cut short.
            Effects.Loop(move, TranslateTransform.XProperty, period, 1, (0, 0), (delay % period, 0), (Math.Min(period, delay % period + 1.3), dx), (period, dx));
            Effects.Loop(move, TranslateTransform.YProperty, period, 1, (0, 0), (delay % period, 0), (Math.Min(period, delay % period + 1.3), dy), (period, dy));
            Effects.Loop(packet, UIElement.OpacityProperty, period, 1, (0, 0), (delay % period, 0), (delay % period + 0.15, 1), (Math.Min(period, delay % period + 1.2), 1), (Math.Min(period, delay % period + 1.35), 0), (period, 0));
        }
        // armour
        for (var i = 0; i < 3; i++)
        {
            var ring = new Ellipse { Width = 150, Height = 150, Stroke = Effects.CreateFrozenBrush(GreenBright), StrokeThickness = 3 };
            // 105 + 75 and 125 + 75 place the 150-wide ring's centre on (180, 200).
            Add(ring, 105, 125);
            var scale = Effects.GetTransforms(ring).scale;
            var delay = i * 1.2;
            // The three rings start 1.2 apart within a 3.6 cycle. For the third ring, delay + 2.4
            // = 4.8 is clamped to 3.6, so it grows from 0.8 to 2.0 in 1.2 rather than 2.4.
            Effects.Loop(scale, ScaleTransform.ScaleXProperty, 3.6, 9, (0, 0.8), (delay, 0.8), (Math.Min(3.6, delay + 2.4), 2.0), (3.6, 2.0));
            Effects.Loop(scale, ScaleTransform.ScaleYProperty, 3.6, 9, (0, 0.8), (delay, 0.8), (Math.Min(3.6, delay + 2.4), 2.0), (3.6, 2.0));
            Effects.Loop(ring, UIElement.OpacityProperty, 3.6, 9, (0, 0), (delay, 0), (delay + 0.1, 0.65), (Math.Min(3.6, delay + 2.4), 0), (3.6, 0));
        }
        // The shield is 120 wide and placed at x 120, so its centre lands on 180; the lock body,
        // keyhole and shackle below are also centred on x 180.
        var armour = new Path { Data = Geometry.Parse("M 60,0 L 120,24 L 120,70 C 120,110 95,138 60,152 C 25,138 0,110 0,70 L 0,24 Z"), Fill = Effects.CreateFrozenBrush(White) };
        Add(armour, 120, 120);
        Effects.Pop(armour, 120, 0.7, 700);
        var body = new Border { Width = 46, Height = 38, CornerRadius = new CornerRadius(8), Background = Effects.CreateFrozenBrush(Theme.Panel) };
        Add(body, 157, 192);
        var keyhole = new Ellipse { Width = 10, Height = 10, Fill = Effects.CreateFrozenBrush(White) };
        Add(keyhole, 175, 204);
        var loop = new Path { Data = Geometry.Parse("M 0,22 L 0,14 A 14,14 0 0 1 28,14 L 28,22"), Stroke = Effects.CreateFrozenBrush(Theme.Panel), StrokeThickness = 8 };
        Add(loop, 166, 170);
        // The shackle starts raised by 12, drops shut by 1.25, holds until 6.4 and lifts again
        // before the 7.2 cycle restarts.
        Effects.Loop(Effects.GetTransforms(loop).move, TranslateTransform.YProperty, 7.2, 3.0, (0, -12), (0.9, -12), (1.25, 0), (6.4, 0), (6.8, -12), (7.2, -12));
    }
}
