/*
 * Animates duplicate photos being found in a 3×3 grid. Cards pop in one by one, and outlines blink
 * around each duplicate and the card it copies. The copy then slides onto that card and fades, a
 * tick marks the kept card, and a pill reports the result. The moves map drives every stage: it
 * decides which cards fade early and slide, where the outlines and ticks go, and how far each card
 * travels. All loops share the 8.4 cycle, so the stages follow one another in order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Privilix.Setup;

internal sealed class CopiesScene : Scene
{
    protected override void Compose()
    {
        // The colours make each moving card match its target: indices 4 and 1 are both Green, and
        // indices 6 and 2 share the same yellow.
        var thumbs = new[] { Indigo, Green, Theme.C("#F2C94C"), Theme.C("#60A5FA"), Green, Theme.C("#F472B6"), Theme.C("#F2C94C"), Indigo, Theme.C("#A78BFA") };
        // source index -> target index (row-major grid indices)
        var moves = new Dictionary<int, int> { [4] = 1, [6] = 2 };
        var cards = new Border[9];
        for (var i = 0; i < 9; i++)
        {
            var column = i % 3;
            var row = i / 3;
            var body = new StackPanel();
            var thumb = new Border { Height = 40, CornerRadius = new CornerRadius(8), Background = Effects.CreateFrozenBrush(thumbs[i]) };
            body.Children.Add(thumb);
            var l1 = Bar(46, 6, Theme.C("#2B2A36"), 0.7);
            l1.Margin = new Thickness(0, 9, 0, 0);
            l1.HorizontalAlignment = HorizontalAlignment.Left;
            body.Children.Add(l1);
            var l2 = Bar(30, 6, Theme.C("#9C9AAD"), 0.5);
            l2.Margin = new Thickness(0, 6, 0, 0);
            l2.HorizontalAlignment = HorizontalAlignment.Left;
            body.Children.Add(l2);
            var card = new Border
            {
                Width = 78, Height = 92, Padding = new Thickness(8), CornerRadius = new CornerRadius(12),
                Background = Effects.CreateFrozenBrush(White),
                BorderBrush = Effects.CreateFrozenBrush(White, 0), BorderThickness = new Thickness(0), // no borders
                Child = body,
            };
            // Cards sit on a 92 by 106 pitch starting at (46, 34), so index i is at column i % 3,
            // row i / 3.
            cards[i] = Add(card, 46 + column * 92, 34 + row * 106);
        }
        for (var i = 0; i < 9; i++)
        {
            var card = cards[i];
            var (scale, move, _) = Effects.GetTransforms(card);
            // Starts are staggered by 0.09 per card, so the last card begins at 0.87 and has
            // scaled up fully from 0.5 by 1.32.
            var start = 0.15 + i * 0.09;
            // Moving cards fade out between 3.4 and 3.75, just after their slide ends at 3.7.
            var fadeOut = moves.ContainsKey(i) ? 3.75 : 7.5;
            Effects.Loop(card, UIElement.OpacityProperty, 8.4, 5.6, (0, 0), (start, 0), (start + 0.35, 1), (fadeOut - 0.35, 1), (fadeOut, 0), (8.4, 0));
            Effects.Loop(scale, ScaleTransform.ScaleXProperty, 8.4, 5.6, (0, 0.5), (start, 0.5), (start + 0.45, 1), (8.4, 1));
            Effects.Loop(scale, ScaleTransform.ScaleYProperty, 8.4, 5.6, (0, 0.5), (start, 0.5), (start + 0.45, 1), (8.4, 1));
            if (moves.TryGetValue(i, out var target))
            {
                // Offsets are grid steps times the pitch. Card 4 moving to 1 gives dx 0 and dy
                // -106; card 6 moving to 2 gives dx 184 and dy -212. The reset at 8.39 falls while
                // the card is hidden.
                var dx = (target % 3 - i % 3) * 92;
                var dy = (target / 3 - i / 3) * 106;
                Effects.Loop(move, TranslateTransform.XProperty, 8.4, 5.6, (0, 0), (3.0, 0), (3.7, dx), (8.39, dx), (8.4, 0));
                Effects.Loop(move, TranslateTransform.YProperty, 8.4, 5.6, (0, 0), (3.0, 0), (3.7, dy), (8.39, dy), (8.4, 0));
            }
        }
        foreach (var pair in moves)
        {
            var source = pair.Key;
            var target = pair.Value;
            foreach (var index in new[] { source, target })
            {
                // Each outline is 12 larger than a card and drawn 6 further up and left, so it
                // frames the card with a small gap.
                var ghost = new Rectangle { Width = 90, Height = 104, RadiusX = 16, RadiusY = 16, Stroke = Effects.CreateFrozenBrush(White), StrokeThickness = 3, Fill = null };
                Add(ghost, 40 + (index % 3) * 92, 28 + (index / 3) * 106);
                // Outlines blink between 1.7 and 3.3, dipping to 0.4 once, and fade as the slide
                // that starts at 3.0 gets under way.
                Effects.Loop(ghost, UIElement.OpacityProperty, 8.4, 5.6, (0, 0), (1.7, 0), (2.0, 1), (2.3, 0.4), (2.6, 1), (3.0, 1), (3.3, 0), (8.4, 0));
            }
            // The tick goes on the target card's top-right corner. For target 1 this is (200, 25),
            // so it overhangs the card's right edge at 216 and its top edge at 34.
            var tick = Add(Tick(26, Green), 46 + (target % 3) * 92 + 62, 34 + (target / 3) * 106 - 9);
            var scale = Effects.GetTransforms(tick).scale;
            Effects.Loop(tick, UIElement.OpacityProperty, 8.4, 5.6, (0, 0), (3.75, 0), (3.95, 1), (7.3, 1), (7.6, 0), (8.4, 0));
            Effects.Loop(scale, ScaleTransform.ScaleXProperty, 8.4, 5.6, (0, 0.4), (3.75, 0.4), (4.05, 1.2), (4.25, 1), (8.4, 1));
            Effects.Loop(scale, ScaleTransform.ScaleYProperty, 8.4, 5.6, (0, 0.4), (3.75, 0.4), (4.05, 1.2), (4.25, 1), (8.4, 1));
        }
        var result = ContactsScene.Pill("2 copies found · 1 kept of each");
        Add(result, 46, 360);
        // The pill appears between 4.3 and 4.7, after both ticks have popped in at 3.75.
        Effects.Loop(result, UIElement.OpacityProperty, 8.4, 5.6, (0, 0), (4.3, 0), (4.7, 1), (7.3, 1), (7.7, 0), (8.4, 0));
    }
}
