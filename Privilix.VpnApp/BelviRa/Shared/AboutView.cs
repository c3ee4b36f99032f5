/*
 * Builds a shared About page as a tree of WinUI elements from an AboutInfo and shows it as this
 * control's content. Build assembles a hero block and a series of cards, and wraps them in a
 * ScrollViewer unless told not to. Helper methods take the product accent colour for the current
 * theme at the moment each element is created. A theme change builds the whole tree again. The
 * fields _updateText and _checking carry an update check's progress across that rebuild, and
 * CheckAsync and ShowUpdate write to whichever button and status line are current.
 */
using System.Runtime.InteropServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using Color = Windows.UI.Color;

namespace BelviRa.Shared;

/// <summary>One About page for every BelviRa app, so they can share its look.</summary>
public sealed class AboutView : UserControl
{
    /// <summary>
    /// The contact address and site are used only by Support, for the mail link (with a prefilled
    /// subject) and the website link.
    /// </summary>
    private const string Email = "support@vendor.example";
    private const string Website = "https://vendor.example";
    /// <summary>
    /// The info supplies every product-specific value, and its optional delegates decide whether
    /// the update button, licence card and extra copy lines appear.
    /// </summary>
    private readonly AboutInfo _info;
    /// <summary>
    /// When false, Build returns the bare panel, so the host must provide any scrolling itself.
    /// </summary>
    private readonly bool _scroll;
    /// <summary>
    /// These point at the elements of the most recent Build. They stay null until Hero runs, and
    /// the button stays null when the info has no update checker.
    /// </summary>
    private TextBlock? _updateStatus;
    private Button? _checkButton;
    // What the check last said and whether one runs, kept here so a rebuilt tree starts from them.
    private string? _updateText;
    /// <summary>
    /// Setting this before the button is disabled means a tree rebuilt mid-check creates its button
    /// already disabled.
    /// </summary>
    private bool _checking;

    public AboutView(AboutInfo info, bool scroll = true)
    {
        _info = info;
        _scroll = scroll;
        Content = Build();
        // Rebuilding the whole tree is how the theme change reaches the accent colours, which are
        // baked into brushes when each element is made. It also replaces _checkButton and
        // _updateStatus, so a check still running reads them again when its answer arrives.
        ActualThemeChanged += (_, _) => Content = Build();
    }

    /// <summary>
    /// This is read when each brush is made, not bound, so colours only follow the theme because
    /// the whole tree is rebuilt.
    /// </summary>
    private Color Accent => ActualTheme == ElementTheme.Dark ? _info.AccentOnDark : _info.Accent;

    /// <summary>
    /// Looks up a platform theme brush by key, so these elements follow light and dark without
    /// rebuilding.
    /// </summary>
    private static Microsoft.UI.Xaml.Media.Brush Sys(string key) =>
        (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources[key];

    private UIElement Build()
    {
        // The page is centred and capped at 860 pixels, so wide windows get margins rather than
        // long lines of text.
        var page = new StackPanel { Spacing = 16, MaxWidth = 860, Padding = new Thickness(0, 4, 0, 32), HorizontalAlignment = HorizontalAlignment.Center };
        // With staggering on, each card slides up 24 pixels in turn rather than all at once.
        page.ChildrenTransitions = new TransitionCollection { new EntranceThemeTransition { IsStaggeringEnabled = true, FromVerticalOffset = 24 } };

        page.Children.Add(Hero());
        // Optional sections with no content are left out entirely, so the page shrinks rather than
        // showing empty cards.
        if (_info.WhatsNew.Count > 0) page.Children.Add(Card("\uE789", "What's new in this version", Bullets(_info.WhatsNew, "\uE73E")));
        // The licence text comes from a delegate that runs on every Build, including each
        // theme-triggered rebuild.
        var licence = _info.Licence?.Invoke();
        if (!string.IsNullOrWhiteSpace(licence)) page.Children.Add(Card("\uE8D7", "Licence", Body(licence)));
        if (_info.Privacy.Count > 0) page.Children.Add(Card("\uE72E", "Your privacy", Bullets(_info.Privacy, "\uE73E")));
        if (_info.Components.Count > 0) page.Children.Add(Card("\uE943", "Built with open-source software", Components()));
        // The hero and help sections are always added, whatever the info holds.
        page.Children.Add(Card("\uE715", "Help and contact", Support()));
        // The year is read when the tree is built, so it matches the clock at construction or at
        // the last theme change.
        page.Children.Add(new TextBlock
        {
            Text = $"© {DateTime.Now.Year} BelviRa. All rights reserved. {_info.Product} is made by BelviRa.",
            Foreground = Sys("TextFillColorTertiaryBrush"), FontSize = 12, TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(4, 4, 0, 0)
        });

        // Either element is returned as the whole Content, replacing the previous tree.
        if (!_scroll) return page;
        return new ScrollViewer { Content = page, Padding = new Thickness(0, 0, 12, 0) };
    }

    /// <summary>Big icon, shown facts, and the two actions anyone might want: check for a newer version, copy the details.</summary>
    private Border Hero()
    {
        var body = new Grid { ColumnSpacing = 22 };
        body.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        // The icon path is taken as relative to the app's install folder.
        var path = Path.Combine(AppContext.BaseDirectory, _info.IconPath);
        var image = new Image { Width = 96, Height = 96 };
        // A missing icon file leaves the image empty but still reserves the 96 by 96 space, so the
        // text column does not shift.
        if (File.Exists(path)) image.Source = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage(new Uri(path));
        // The centre origin makes Pop's scale grow from the middle of the icon rather than its
        // top-left corner.
        var iconHost = new Border { Child = image, VerticalAlignment = VerticalAlignment.Top, RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5) };
        // The animation waits for Loaded so it plays once the icon is actually in the visual tree.
        iconHost.Loaded += (_, _) => Pop(iconHost);
        body.Children.Add(iconHost);

        var text = new StackPanel { Spacing = 4, VerticalAlignment = VerticalAlignment.Center };
        text.Children.Add(new TextBlock
        {
            Text = "ABOUT", FontSize = 12, FontWeight = Microsoft.UI.Text.FontWeights.Bold, CharacterSpacing = 120,
            Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Accent)
        });
        text.Children.Add(new TextBlock
        {
            Text = _info.Product, FontSize = 30, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap
        });
        text.Children.Add(new TextBlock { Text = _info.Tagline, FontSize = 15, Foreground = Sys("TextFillColorSecondaryBrush"), TextWrapping = TextWrapping.Wrap });

        var facts = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Margin = new Thickness(0, 10, 0, 0) };
        // Only the version chip is filled with the accent colour; the other two use a subtle
        // system fill.
        facts.Children.Add(Chip($"Version {_info.Version}", filled: true));
        facts.Children.Add(Chip("by BelviRa", false));
        facts.Children.Add(Chip($"Windows {Environment.OSVersion.Version.Build}", false));
        text.Children.Add(facts);

        var actions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10, Margin = new Thickness(0, 16, 0, 0) };
        // Without an update delegate there is no button, and _checkButton keeps whatever it held,
        // so CheckAsync's null guard covers that case.
        if (_info.CheckForUpdates != null)
        {
            // The enabled state is restored from _checking, so a button rebuilt during a running
            // check cannot start a second one.
            _checkButton = new Button { Content = Labelled("\uE895", "Check for updates"), Style = (Style)Application.Current.Resources["AccentButtonStyle"], Padding = new Thickness(16, 8, 16, 8), IsEnabled = !_checking };
            // The accent button normally takes its colour from the app's palette resources; using the
            // product colour instead, with the text colour yoked to the theme so it stays readable,
            // is what makes each app's button its own.
            var onAccent = ActualTheme == ElementTheme.Dark ? Microsoft.UI.Colors.Black : Microsoft.UI.Colors.White;
            _checkButton.Resources["AccentButtonBackground"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(Accent);
            // Shade scales each channel, so hover is 88% and pressed is 78% of the accent's
            // brightness.
            _checkButton.Resources["AccentButtonBackgroundPointerOver"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(Shade(Accent, 0.88));
            _checkButton.Resources["AccentButtonBackgroundPressed"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(Shade(Accent, 0.78));
            _checkButton.Resources["AccentButtonForeground"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(onAccent);
            _checkButton.Resources["AccentButtonForegroundPointerOver"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(onAccent);
            _checkButton.Resources["AccentButtonForegroundPressed"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(onAccent);
            // Async void event handlers cannot be awaited by the caller. Exceptions not caught
            // inside CheckAsync therefore surface on the UI thread.
            _checkButton.Click += async (_, _) => await CheckAsync();
            actions.Children.Add(_checkButton);
        }
        // The copy button's label is swapped and restored by CopyDetails, which is handed this
        // exact button.
        var copy = new Button { Content = Labelled("\uE8C8", "Copy version details"), Padding = new Thickness(16, 8, 16, 8) };
        copy.Click += (_, _) => CopyDetails(copy);
        actions.Children.Add(copy);
        text.Children.Add(actions);

        // The status line restores the last message after a rebuild, and stays collapsed until the
        // first check writes something.
        _updateStatus = new TextBlock { FontSize = 13, Foreground = Sys("TextFillColorSecondaryBrush"), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0), Text = _updateText ?? "", Visibility = _updateText == null ? Visibility.Collapsed : Visibility.Visible };
        text.Children.Add(_updateStatus);

        Grid.SetColumn(text, 1);
        body.Children.Add(text);

        return new Border
        {
            Child = body, Padding = new Thickness(28, 26, 28, 26), CornerRadius = new CornerRadius(16),
            Background = Sys("CardBackgroundFillColorDefaultBrush"),
            BorderBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Accent), BorderThickness = new Thickness(0, 4, 0, 0)
        };
    }

    private async Task CheckAsync()
    {
        // Does nothing until Hero has built a button and status line, or when no checker was
        // supplied.
        if (_info.CheckForUpdates == null || _updateStatus == null || _checkButton == null) return;
        _checking = true;
        _checkButton.IsEnabled = false;
        ShowUpdate("Checking…");
        // The delegate's returned string is shown as-is, replacing the "Checking…" text.
        try { ShowUpdate(await _info.CheckForUpdates()); }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or IOException or InvalidOperationException)
        { ShowUpdate("The update server could not be reached just now. The app works as before."); }
        finally { _checking = false; _checkButton.IsEnabled = true; }
    }

    /// <summary>Writes to the status line on screen now, which a theme change may have replaced during the check.</summary>
    private void ShowUpdate(string text)
    {
        // Kept so that a rebuilt tree shows the same message.
        _updateText = text;
        _updateStatus!.Text = text;
        _updateStatus.Visibility = Visibility.Visible;
    }

    private void CopyDetails(Button button)
    {
        // The first four lines are always present. Trimming the trailing backslash turns an
        // install path ending in a separator into a clean folder path.
        var details = new List<string>
        {
            $"{_info.Product} {_info.Version}",
            $"Windows {Environment.OSVersion.Version} ({RuntimeInformation.OSArchitecture})",
            $".NET {Environment.Version}",
            $"Installed in {AppContext.BaseDirectory.TrimEnd('\\')}"
        };
        // Extra lines from the info are appended after the standard ones, in the order the
        // delegate yields them.
        if (_info.Details != null) details.AddRange(_info.Details());

        var data = new Windows.ApplicationModel.DataTransfer.DataPackage();
        data.SetText(string.Join(Environment.NewLine, details));
        // Only plain text is placed on the clipboard, with one detail per line.
        Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(data);
        // Each label is a fresh panel because a XAML element can have only one parent, so the same
        // panel cannot be reused across buttons or states.
        button.Content = Labelled("\uE73E", "Copied");
        // A one-shot timer on this control's dispatcher restores the label 2.5 seconds later, on
        // the UI thread.
        var timer = DispatcherQueue.CreateTimer();
        timer.Interval = TimeSpan.FromSeconds(2.5);
        timer.IsRepeating = false;
        timer.Tick += (_, _) => button.Content = Labelled("\uE8C8", "Copy version details");
        timer.Start();
    }

    private UIElement Components()
    {
        var list = new StackPanel { Spacing = 2 };
        foreach (var c in _info.Components)
        {
            // Each component row puts its name and use on the left in the star column, and the
            // licence link on the right, sized to fit.
            var row = new Grid { ColumnSpacing = 12, Padding = new Thickness(0, 6, 0, 6) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var words = new StackPanel();
            words.Children.Add(new TextBlock { Text = c.Name, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold });
            words.Children.Add(new TextBlock { Text = c.Use, FontSize = 12.5, Foreground = Sys("TextFillColorSecondaryBrush"), TextWrapping = TextWrapping.Wrap });
            row.Children.Add(words);
            // The licence name is the link text, and the tooltip shows the full address it opens.
            var link = new HyperlinkButton { Content = c.Licence, NavigateUri = new Uri(c.Url), VerticalAlignment = VerticalAlignment.Center };
            ToolTipService.SetToolTip(link, c.Url);
            Grid.SetColumn(link, 1);
            row.Children.Add(link);
            list.Children.Add(row);
        }
        return list;
    }

    private UIElement Support()
    {
        var stack = new StackPanel { Spacing = 4 };
        stack.Children.Add(Body("Questions, ideas or something not working? Write to us; a person reads every message."));
        // The negative left margin lines up the link text with the paragraph above, offsetting the
        // hyperlink buttons' own padding.
        var links = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4, Margin = new Thickness(-12, 4, 0, 0) };
        // The subject is escaped for the mailto URI. For example, product "X App" and version
        // "1.2" become "X%20App%201.2".
        links.Children.Add(new HyperlinkButton { Content = Labelled("\uE715", Email), NavigateUri = new Uri($"mailto:{Email}?subject={Uri.EscapeDataString(_info.Product + " " + _info.Version)}") });
        links.Children.Add(new HyperlinkButton { Content = Labelled("\uE774", "vendor.example"), NavigateUri = new Uri(Website) });
        stack.Children.Add(links);
        stack.Children.Add(new TextBlock
        {
            Text = "Tip: press Copy version details above and paste it into your message.",
            FontSize = 12.5, Foreground = Sys("TextFillColorTertiaryBrush"), TextWrapping = TextWrapping.Wrap
        });
        return stack;
    }

    private Border Card(string glyph, string title, UIElement body)
    {
        var stack = new StackPanel { Spacing = 12 };
        var head = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 12 };
        // The badge fills with the accent at alpha 38 of 255, about a 15% tint, behind a
        // full-strength accent glyph.
        var badge = new Border
        {
            Width = 34, Height = 34, CornerRadius = new CornerRadius(10),
            Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(Color.FromArgb(38, Accent.R, Accent.G, Accent.B)),
            Child = new FontIcon { Glyph = glyph, FontSize = 16, Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Accent) }
        };
        head.Children.Add(badge);
        head.Children.Add(new TextBlock { Text = title, FontSize = 17, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center });
        stack.Children.Add(head);
        stack.Children.Add(body);
        // Cards use the system card fill and stroke, so only the badge and bullets carry the
        // product colour.
        return new Border
        {
            Child = stack, Padding = new Thickness(24, 20, 24, 20), CornerRadius = new CornerRadius(14),
            Background = Sys("CardBackgroundFillColorDefaultBrush"), BorderBrush = Sys("CardStrokeColorDefaultBrush"), BorderThickness = new Thickness(1)
        };
    }

    /// <summary>
    /// Every item gets the same glyph, coloured with the accent of the current theme.
    /// </summary>
    private StackPanel Bullets(IEnumerable<string> items, string glyph)
    {
        var stack = new StackPanel { Spacing = 8 };
        foreach (var item in items)
        {
            var row = new Grid { ColumnSpacing = 12 };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.Children.Add(new FontIcon { Glyph = glyph, FontSize = 13, Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Accent), VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 3, 0, 0) });
            var words = Body(item);
            Grid.SetColumn(words, 1);
            row.Children.Add(words);
            stack.Children.Add(row);
        }
        return stack;
    }

    private static TextBlock Body(string text) => new()
    {
        Text = text, TextWrapping = TextWrapping.Wrap, FontSize = 14,
        Foreground = Sys("TextFillColorSecondaryBrush"), LineHeight = 21
    };

    /// <summary>
    /// A filled chip uses the same black-or-white text rule as the update button, so both stay
    /// readable on the accent.
    /// </summary>
    private Border Chip(string text, bool filled) => new()
    {
        Padding = new Thickness(10, 3, 10, 4), CornerRadius = new CornerRadius(10),
        Background = filled ? new Microsoft.UI.Xaml.Media.SolidColorBrush(Accent) : Sys("SubtleFillColorSecondaryBrush"),
        Child = new TextBlock
        {
            Text = text, FontSize = 12.5, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
            Foreground = filled ? new Microsoft.UI.Xaml.Media.SolidColorBrush(ActualTheme == ElementTheme.Dark ? Microsoft.UI.Colors.Black : Microsoft.UI.Colors.White) : Sys("TextFillColorSecondaryBrush")
        }
    };

    /// <summary>
    /// A fresh panel is built on each call, which is what lets buttons swap their content freely.
    /// </summary>
    private static StackPanel Labelled(string glyph, string text)
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        panel.Children.Add(new FontIcon { Glyph = glyph, FontSize = 14 });
        panel.Children.Add(new TextBlock { Text = text });
        return panel;
    }

    /// <summary>
    /// Alpha is kept and each channel scaled and truncated. For example, R=200 with k=0.88 gives
    /// 176, and k below 1 only darkens, so it cannot overflow a byte.
    /// </summary>
    private static Color Shade(Color c, double k) =>
        Color.FromArgb(c.A, (byte)(c.R * k), (byte)(c.G * k), (byte)(c.B * k));

    /// <summary>The icon arriving with a brief spring, so the page greets the eye before the words.</summary>
    private static void Pop(UIElement element)
    {
        // The transform starts at the animation's From value, so the icon never flashes at full
        // size before the storyboard runs.
        var scale = new Microsoft.UI.Xaml.Media.ScaleTransform { ScaleX = 0.6, ScaleY = 0.6 };
        element.RenderTransform = scale;
        var story = new Microsoft.UI.Xaml.Media.Animation.Storyboard();
        foreach (var axis in new[] { "ScaleX", "ScaleY" })
        {
            // BackEase with EaseOut overshoots slightly past 1 before settling, which gives the
            // spring over 620 ms.
            var animation = new Microsoft.UI.Xaml.Media.Animation.DoubleAnimation
            {
                From = 0.6, To = 1, Duration = TimeSpan.FromMilliseconds(620),
                EasingFunction = new Microsoft.UI.Xaml.Media.Animation.BackEase { Amplitude = 0.4, EasingMode = Microsoft.UI.Xaml.Media.Animation.EasingMode.EaseOut }
            };
            // Both animations target the one ScaleTransform, one for each axis, so the icon grows
            // evenly.
            Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(animation, scale);
            Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTargetProperty(animation, axis);
            story.Children.Add(animation);
        }
        story.Begin();
    }
}
