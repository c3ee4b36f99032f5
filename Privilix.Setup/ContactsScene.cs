/*
 * Animates a contact list losing a duplicate. Six rows slide in one after another. The fourth row
 * is a second "SK" entry in the same colour as the second, and it lifts and shrinks onto that
 * second row. The rows below it close the gap, then a tick and a result pill appear. Every
 * animation runs on the same 8.4 cycle with keyframes given as (time, value) pairs, so rows, tick
 * and pill stay in step. Rows are built in a first loop and animated in a second, which finds each
 * row by its index in the list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privilix.Setup;

internal sealed class ContactsScene : Scene
{
    /// <summary>
    /// Also used by CopiesScene for its result caption: a translucent white rounded label with
    /// semibold white text.
    /// </summary>
    internal static Border Pill(string text) => new()
    {
        Background = Effects.CreateFrozenBrush(Colors.White, 0.16), CornerRadius = new CornerRadius(14), Padding = new Thickness(12, 5, 12, 6),
        Child = new TextBlock { Text = text, Foreground = Effects.CreateFrozenBrush(Colors.White), FontSize = 12.5, FontWeight = FontWeights.SemiBold },
    };

    protected override void Compose()
    {
        // Entries 1 and 3 share initials and colour, and index 3 is the row that the second loop
        // merges onto index 1.
        var contacts = new[] { ("AA", Indigo), ("SK", Maroon), ("MR", Green), ("SK", Maroon), ("FH", Indigo), ("ZN", Green) };
        var rows = new List<Border>();
        Border? tick = null;
        for (var i = 0; i < contacts.Length; i++)
        {
            var (initials, color) = contacts[i];
            var grid = new Grid { Width = 214, Height = 50 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(48) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            var avatar = new Border
            {
                Width = 32, Height = 32, CornerRadius = new CornerRadius(16), Background = Effects.CreateFrozenBrush(color),
                Child = new TextBlock { Text = initials, Foreground = Effects.CreateFrozenBrush(White), FontSize = 11.5, FontWeight = FontWeights.SemiBold,
                    HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center },
            };
            grid.Children.Add(avatar);
            var lines = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            // Widths vary by index so the rows don't look identical: the first bar is 96, 82 or 68
            // wide for i % 3 = 0, 1 or 2, and the second bar is 70 or 88 wide for i % 2 = 0 or 1.
            lines.Children.Add(Bar(96 - (i % 3) * 14, 8, Theme.C("#2B2A36"), 0.78));
            var secondary = Bar(70 + (i % 2) * 18, 7, Theme.C("#9C9AAD"), 0.55);
            secondary.Margin = new Thickness(0, 7, 0, 0);
            lines.Children.Add(secondary);
            Grid.SetColumn(lines, 1);
            grid.Children.Add(lines);
            var row = new Border { Background = Effects.CreateFrozenBrush(White), CornerRadius = new CornerRadius(14), Padding = new Thickness(10, 0, 10, 0), Child = grid };
            // Rows are 50 high and placed 52 apart from y 30, so row i sits at 30 + 52i, for
            // example row 3 at 186.
            Add(row, 64, 30 + i * 52);
            rows.Add(row);
            // The tick goes on the row that the duplicate merges into, centred vertically within
            // it: y = 30 + 52 + 13 = 95, because (50 - 24) / 2 = 13.
            if (i == 1) tick = Add(Tick(24, Green), 268, 30 + i * 52 + 13);
        }
        for (var i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            var (scale, move, rot) = Effects.GetTransforms(row);
            var start = 0.2 + i * 0.16;
            var drift = i % 2 == 0 ? -9.0 : 8.0;
            // Each row slides in from x -330 with a slight tilt. It settles 0.75 after its
            // staggered start (row 0 at 0.2, row 5 at 1.0), nudges 40 right near the end of the
            // cycle and returns to -330 for the next one.
            Effects.Loop(move, TranslateTransform.XProperty, 8.4, 5.6, (0, -330), (start, -330), (start + 0.75, 0), (6.9, 0), (7.6, 40), (8.4, -330));
            Effects.Loop(rot, RotateTransform.AngleProperty, 8.4, 5.6, (0, drift), (start, drift), (start + 0.75, 0), (8.4, 0));
            // The duplicate row fades out by 3.9, just after it lands on row 1; the other rows
            // stay visible until 7.5.
            var fadeOut = i == 3 ? 3.9 : 7.5;
            Effects.Loop(row, UIElement.OpacityProperty, 8.4, 5.6, (0, 0), (start, 0), (start + 0.4, 1), (fadeOut - 0.4, 1), (fadeOut, 0), (8.4, 0));
            if (i == 3)
            {
                // -104 is two row pitches, which moves row 3 from y 186 up onto row 1 at y 82. The
                // snap back between 8.39 and 8.4 happens while the row is invisible.
                Effects.Loop(move, TranslateTransform.YProperty, 8.4, 5.6, (0, 0), (3.1, 0), (3.8, -104), (8.39, -104), (8.4, 0));
                Effects.Loop(scale, ScaleTransform.ScaleXProperty, 8.4, 5.6, (0, 1), (3.1, 1), (3.8, 0.86), (8.39, 0.86), (8.4, 1));
                Effects.Loop(scale, ScaleTransform.ScaleYProperty, 8.4, 5.6, (0, 1), (3.1, 1), (3.8, 0.86), (8.39, 0.86), (8.4, 1));
            }
            else if (i > 3)
            {
                // Rows 4 and 5 move up one pitch (52) between 4.0 and 4.5, just after the
                // duplicate has faded, closing its gap.
                Effects.Loop(move, TranslateTransform.YProperty, 8.4, 5.6, (0, 0), (4.0, 0), (4.5, -52), (8.39, -52), (8.4, 0));
            }
        }
        if (tick is not null)
        {
            var tickScale = Effects.GetTransforms(tick).scale;
            // The tick appears from 3.85, right after the merge, and overshoots to 1.2 before
            // settling at 1.
            Effects.Loop(tick, UIElement.OpacityProperty, 8.4, 5.6, (0, 0), (3.85, 0), (4.05, 1), (7.4, 1), (7.7, 0), (8.4, 0));
            Effects.Loop(tickScale, ScaleTransform.ScaleXProperty, 8.4, 5.6, (0, 0.4), (3.85, 0.4), (4.15, 1.2), (4.35, 1), (8.4, 1));
            Effects.Loop(tickScale, ScaleTransform.ScaleYProperty, 8.4, 5.6, (0, 0.4), (3.85, 0.4), (4.15, 1.2), (4.35, 1), (8.4, 1));
        }
        var result = Pill("1 duplicate merged");
        Add(result, 64, 338);
        // The pill fades in from 4.4, after the tick has popped in.
        Effects.Loop(result, UIElement.OpacityProperty, 8.4, 5.6, (0, 0), (4.4, 0), (4.8, 1), (7.3, 1), (7.7, 0), (8.4, 0));
    }
}
