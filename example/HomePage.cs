/*
 * Builds the example's single page: a header titled "Shift Start", a content stack with a name
 * field, a progress label, a start button and a keypad key, and a profile popup placed over the
 * page that opens when the header's profile is tapped. The name field, progress label and popup
 * are kept as get-only properties so the driver in Program can reach them directly.
 */
using TELTATRO.Common.Logging;
using TELTATRO.Mobile.Controls;
using TELTATRO.Mobile.Controls.Delighters;
using TELTATRO.Mobile.Controls.Views.BasePages;
using TELTATRO.Mobile.Controls.Views.ViewsPartial;
using TELTATRO.MobileInfrastructure.Connectivity;
using TELTATRO.MobileInfrastructure.Core.DeviceSetup;
using TELTATRO.MobileInfrastructure.Navigation;

namespace Example;

public class HomePage : ScrollingPageBase
{
    public HomePage(IErrorLogger errorLogger, INetworkStatusMonitor networkStatusMonitor, IAppNavigator appNavigator,
        IDeviceRegistrationManager deviceRegistrationManager)
        : base(errorLogger, networkStatusMonitor, appNavigator, deviceRegistrationManager, "OfflineData", "Home")
    {
        HeaderTitle = "Shift Start";
        NameField = new FluentEntryFormField { LabelText = "Name", PlaceholderText = "Your name" };
        Progress = new ProgressLabel { Text = "Checklist", HeightRequest = 20 };
        PageContent = new VerticalStackLayout
        {
            Children = { NameField, Progress, new PulsingButton { ButtonText = "Start Shift" }, new KeypadKey { Text = "1" } }
        };
        Popup = new ProfilePopup { UserName = "Alex Doe", UserRole = "Worker" };
        // Popup and PageOverlay hold the same instance, so the handler below shows the very
        // overlay the page was given.
        PageOverlay = Popup;
        // The async lambda runs as an event handler, so the raiser gets control back at the first
        // pending await, before the popup's animation ends.
        HeaderProfileTapped += async (sender, e) => await Popup.Show();
    }

    public FluentEntryFormField NameField { get; }

    public ProgressLabel Progress { get; }

    public ProfilePopup Popup { get; }
}
