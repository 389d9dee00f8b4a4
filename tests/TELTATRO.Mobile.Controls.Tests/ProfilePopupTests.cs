/*
 * Checks ProfilePopup's slide animation, which taps hide it or raise its request events, and how
 * its details and connection status reach its labels. Show and Hide are awaited directly. After a
 * tap-driven hide the test polls with Until instead, since the tap handler's work finishes on its
 * own schedule.
 */
using System.Globalization;
using Host;
using TELTATRO.Mobile.Controls.Views.ViewsPartial;
using static TELTATRO.Mobile.Controls.Tests.TestHost;

namespace TELTATRO.Mobile.Controls.Tests;

public class ProfilePopupTests
{
    [Fact]
    public async Task ShowAndHide_SlideThePanelInAndOut()
    {
        var popup = Show(() => new ProfilePopup());
        var panel = Field<Border>(popup, "ProfilePanel");

        await popup.Show();
        Assert.Equal((true, 0d), (popup.IsVisible, panel.TranslationX));
        await popup.Hide();
        // When hidden, the panel sits 320 units to the right of its shown position of 0.
        Assert.Equal((false, 320d), (popup.IsVisible, panel.TranslationX));
    }

    [Fact]
    public async Task BackdropOrBackTap_HidesThePopup_ThenRaisesBackRequested()
    {
        var popup = Show(() => new ProfilePopup());
        var visibleWhenRaised = new List<bool>();
        // Records visibility at the moment BackRequested fires, to check the order of hiding first
        // and raising second.
        popup.BackRequested += (sender, e) => visibleWhenRaised.Add(popup.IsVisible);

        await popup.Show();
        // The BoxView is the backdrop behind the panel.
        DeviceHost.Tap(Find<BoxView>(popup));
        await Until(() => visibleWhenRaised.Count == 1);
        await popup.Show();
        DeviceHost.Tap(Find<Label>(popup, label => label.Text == "Back"));
        await Until(() => visibleWhenRaised.Count == 2);

        // Both entries are false: the popup was already hidden each time the event fired.
        Assert.Equal([false, false], visibleWhenRaised);
    }

    [Fact]
    public async Task LogoutAndSettingsTaps_RaiseTheirEvents_AndLeaveItOpen()
    {
        var popup = Show(() => new ProfilePopup());
        var raised = new List<string>();
        popup.LogoutRequested += (sender, e) => raised.Add("logout");
        popup.SettingsRequested += (sender, e) => raised.Add("settings");
        await popup.Show();

        DeviceHost.Tap(Find<Label>(popup, label => label.Text == "Logout"));
        // The settings control is found by its icon glyph, since it has no text.
        DeviceHost.Tap(Find<Image>(popup, image => image.Source is FontImageSource { Glyph: "\uf013" }));

        Assert.Equal(["logout", "settings"], raised);
        // Logout and settings requests leave the popup open.
        Assert.True(popup.IsVisible);
    }

    [Fact]
    public void Details_ReachTheirLabels()
    {
        var popup = Show(() => new ProfilePopup { UserName = "Alex Doe", UserRole = "Lead", Version = "Ver. 2.1", IsConnected = false });
        var culture = CultureInfo.CurrentCulture;
        // The invariant culture makes the formatted date independent of the machine, and the
        // previous culture is restored right after.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        popup.UpdateDate(new DateTime(2025, 3, 5));
        CultureInfo.CurrentCulture = culture;

        string Text(string name) => Field<Label>(popup, name).Text;
        Assert.Equal(["Alex Doe", "Lead", "Ver. 2.1", "Disconnected", "Wed, Mar. 05 2025"],
            [Text("UserNameLabel"), Text("UserRoleLabel"), Text("VersionLabel"), Text("ConnectionStatusLabel"), Text("DateLabel")]);
        // When disconnected the status uses the theme's Error colour; when connected it switches
        // to Success.
        Assert.Equal(Application.Current!.Resources["Error"], Field<Label>(popup, "ConnectionStatusLabel").TextColor);
        popup.IsConnected = true;
        Assert.Equal(Application.Current.Resources["Success"], Field<Label>(popup, "ConnectionStatusLabel").TextColor);
    }

    [Fact]
    public void ChangeRegistrationTap_RaisesChangeRegistrationRequested()
    {
        var popup = Show(() => new ProfilePopup());
        var raised = 0;
        popup.ChangeRegistrationRequested += (sender, e) => raised++;

        DeviceHost.Tap(Find<Label>(popup, label => label.Text == "Change Registration"));

        // A single tap raises the event exactly once.
        Assert.Equal(1, raised);
    }
}
