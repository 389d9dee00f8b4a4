/*
 * Checks ConnectivityBar against a FakeMonitor and against DeviceHost's device network state. The
 * tests cover which status text, colour and glyph it shows, when the bar itself is visible, that
 * replacing its monitor detaches the old one, and how it fills its tenant and device codes from a
 * registration lookup. Colours are compared with the theme's "Error" and "Success" resources of
 * the running application.
 */
using Host;
using static TELTATRO.Mobile.Controls.Tests.TestHost;

namespace TELTATRO.Mobile.Controls.Tests;

public class ConnectivityBarTests
{
    /// <summary>
    /// Reads the status label and icon by field name; the icon's Source must be a FontImageSource,
    /// or the cast throws.
    /// </summary>
    private static (string Text, Color Color, string Glyph) Status(ConnectivityBar bar)
    {
        var label = Field<Label>(bar, "ConnectionStatusLabel");
        return (label.Text, label.TextColor, ((FontImageSource)Field<Image>(bar, "ConnectionStatusIcon").Source).Glyph);
    }

    [Fact]
    public void Online_HidesTheStatus_AndTheBarUnlessThereIsAMessage()
    {
        var bar = Show(() => new ConnectivityBar { NetworkStatusMonitor = new FakeMonitor() });
        Assert.False(bar.IsConnectionStatusVisible);
        // When online with no right-side message, both the status and the whole bar are hidden.
        Assert.False(bar.IsVisible);

        bar.FooterRightSideMessage = "v1.2";

        // A message alone makes the bar visible while the status stays hidden.
        Assert.True(bar.IsVisible);
        Assert.True(bar.IsRightSideMessageVisible);
        Assert.False(bar.IsConnectionStatusVisible);
    }

    [Fact]
    public void ChangedMonitor_ShowsServerUnavailableOrOffline_InTheErrorColour()
    {
        var monitor = new FakeMonitor();
        var bar = Show(() => new ConnectivityBar { NetworkStatusMonitor = monitor });
        var error = (Color)Application.Current!.Resources["Error"];

        // Offline while access is Internet reads as the server being unreachable. Offline with
        // only Local access reads as "Offline". Both use the same error colour and glyph.
        monitor.Change(false, NetworkAccess.Internet);
        Assert.Equal(("Server Unavailable", error, "\uf057"), Status(bar));
        Assert.True(bar.IsVisible);
        Assert.True(bar.IsConnectionStatusVisible);

        monitor.Change(false, NetworkAccess.Local);
        Assert.Equal(("Offline", error, "\uf057"), Status(bar));
    }

    [Fact]
    public void ReplacedMonitor_NoLongerReachesTheBar()
    {
        var old = new FakeMonitor();
        var bar = Show(() => new ConnectivityBar { NetworkStatusMonitor = old });

        bar.NetworkStatusMonitor = new FakeMonitor();

        // HasListeners being false shows the bar unsubscribed from the old monitor's
        // ConnectivityChanged.
        Assert.False(old.HasListeners);
    }

    [Fact]
    public void WithoutAMonitor_TheDeviceNetworkStateDecides()
    {
        var bar = Show(() => new ConnectivityBar());
        var success = (Color)Application.Current!.Resources["Success"];

        // With no monitor, the device's access and IsConnected are set together;
        // ConstrainedInternet with IsConnected false still reads "Offline", not "Server
        // Unavailable".
        DeviceHost.Connectivity.NetworkAccess = NetworkAccess.ConstrainedInternet;
        bar.IsConnected = false;
        Assert.Equal("Offline", Status(bar).Text);
        Assert.True(bar.IsVisible);

        DeviceHost.Connectivity.NetworkAccess = NetworkAccess.Internet;
        bar.IsConnected = true;
        Assert.Equal(("Online", success, "\uf058"), Status(bar));
        // Online with no message hides the bar again.
        Assert.False(bar.IsVisible);
    }

    [Fact]
    public async Task LoadDeviceRegistration_SetsTheCodes_OrMarksAMissingOrFailedLookup()
    {
        var fakes = new Fakes();
        var bar = Show(() => new ConnectivityBar());

        await bar.LoadDeviceRegistration(fakes);
        Assert.Equal(("ACME", "DEV-1"), (bar.TenantCode, bar.DeviceCode));
        // A null manager leaves the codes from the previous lookup unchanged.
        await bar.LoadDeviceRegistration(null!);
        Assert.Equal(("ACME", "DEV-1"), (bar.TenantCode, bar.DeviceCode));

        fakes.Registration = null;
        await bar.LoadDeviceRegistration(fakes);
        // A lookup that returns null gives "Not Available" for both codes; one that throws gives
        // "Error" for both.
        Assert.Equal(("Not Available", "Not Available"), (bar.TenantCode, bar.DeviceCode));

        fakes.RegistrationFailure = new TimeoutException();
        await bar.LoadDeviceRegistration(fakes);
        Assert.Equal(("Error", "Error"), (bar.TenantCode, bar.DeviceCode));
    }
}
