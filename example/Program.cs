/*
 * Runs the example headless. It builds the app, starts it through DeviceHost, then walks the home
 * page's visual tree to drive controls the way a user would, printing what each step changed. It
 * fetches the same NetworkMonitor singleton the page was given, so calling Change here reaches the
 * page's connectivity bar. The short delays let asynchronous work started by the page and the
 * popup's animations finish before values are read.
 */
using Host;
using TELTATRO.Mobile.Controls;
using TELTATRO.Mobile.Controls.Views.ViewsPartial;

namespace Example;

/// <summary>Starts the example app on the stand-in platform and does what a user would.</summary>
public static class Program
{
    public static async Task<int> Main()
    {
        var app = MauiProgram.CreateMauiApp();
        var window = DeviceHost.Start(app);
        // The cast holds because App.CreateWindow builds the window from HomePage.
        var page = (HomePage)window.Page!;
        var monitor = app.Services.GetRequiredService<NetworkMonitor>();
        await Task.Delay(100);

        var header = Find<HeaderViewWithLogo>(page);
        // Collects the RegistrationInfoView's labels in tree order, and the first two are printed
        // as the codes; fewer than two would throw ArgumentOutOfRangeException.
        var codes = Find<RegistrationInfoView>(page).GetVisualTreeDescendants().OfType<Label>().ToList();
        Console.WriteLine($"Header title: {Find<Label>(header).Text}");
        Console.WriteLine($"Registration on the popup: {codes[0].Text} | {codes[1].Text}");

        var bar = Find<ConnectivityBar>(page);
        var status = Find<Label>(bar);
        // The first pair, offline while the device still reports internet, is the case the tests
        // expect to read "Server Unavailable".
        foreach (var (online, access) in new[] { (false, NetworkAccess.Internet), (false, NetworkAccess.None), (true, NetworkAccess.Internet) })
        {
            monitor.Change(online, access);
            Console.WriteLine($"Monitor online={online}, {access}: bar visible={bar.IsVisible}, " +
                $"status \"{status.Text}\" in {status.TextColor.ToHex()}");
        }

        // Text is set on the inner Entry, as typing would set it, and is then read back from the
        // field to show that it flows outward.
        Find<Entry>(page.NameField).Text = "Alex";
        Console.WriteLine($"Typed into the name field: Text=\"{page.NameField.Text}\"");

        // Laid out first so the label has a width of 200; the fill is then 200 × 0.35 = 70, as
        // ProgressLabelTests expects.
        page.Progress.Layout(new Rect(0, 0, 200, 20));
        page.Progress.ProgressPercent = 0.35;
        // Index 1 selects the second Border in the content's tree.
        Console.WriteLine($"Progress 0.35 at width {page.Progress.Width}: fill width {Find<Border>(page.Progress.Content, 1).WidthRequest}");

        page.ShowError("The server refused the shift.");
        var errorPanel = Find<ErrorPanel>(page);
        Console.WriteLine($"Error panel: visible={errorPanel.IsVisible}, message \"{errorPanel.ErrorMessage}\"");

        foreach (var tab in new[] { "Home", "Offline Data" })
        {
            Console.WriteLine($"Tapping the {tab} tab:");
            // Tap walks up from the label to the nearest view that has tap recognizers.
            DeviceHost.Tap(Find<Label>(page, label => label.Text == tab));
        }

        page.Popup.BackRequested += (sender, e) => Console.WriteLine("  popup: BackRequested");
        // The avatar is found by its image file, since it has no text to match.
        DeviceHost.Tap(Find<Image>(header, image => image.Source is FileImageSource { File: "profile_icon.png" }));
        // Waits for the slide-in, driven by the window's animation manager, before reading
        // TranslationX.
        await Task.Delay(500);
        var panel = Find<Border>(page.Popup);
        Console.WriteLine($"Tapped the avatar: popup visible={page.Popup.IsVisible}, panel at {panel.TranslationX}");
        DeviceHost.Tap(Find<Label>(page.Popup, label => label.Text == "Back"));
        await Task.Delay(500);
        Console.WriteLine($"Tapped Back: popup visible={page.Popup.IsVisible}, panel at {panel.TranslationX}");
        return 0;
    }

    /// <summary>
    /// First throws InvalidOperationException when nothing matches; a null match accepts the first
    /// element of type T.
    /// </summary>
    private static T Find<T>(IVisualTreeElement root, Func<T, bool>? match = null) =>
        root.GetVisualTreeDescendants().OfType<T>().First(element => match?.Invoke(element) ?? true);

    /// <summary>
    /// ElementAt throws ArgumentOutOfRangeException when fewer than index + 1 elements of type T
    /// exist.
    /// </summary>
    private static T Find<T>(IVisualTreeElement root, int index) => root.GetVisualTreeDescendants().OfType<T>().ElementAt(index);
}
