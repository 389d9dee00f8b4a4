using Host;
using TELTATRO.Mobile.Controls.Views.ViewsPartial;
using TELTATRO.MobileInfrastructure.Core.DeviceSetup;
using static TELTATRO.Mobile.Controls.Tests.TestHost;

namespace TELTATRO.Mobile.Controls.Tests;

public class RegistrationInfoViewTests
{
    /// <summary>
    /// xUnit builds a new test class instance per test, so each test starts with the default
    /// ACME/DEV-1 registration and empty logs.
    /// </summary>
    private readonly Fakes _fakes = new();

    /// <summary>
    /// Returns the tenant code first and the device code second.
    /// </summary>
    private static (string, string) Codes(RegistrationInfoView view) =>
        (Field<Label>(view, "TenantCodeLabel").Text, Field<Label>(view, "DeviceCodeLabel").Text);

    private static void TapChangeRegistration(RegistrationInfoView view) =>
        DeviceHost.Tap(Field<Label>(view, "ChangeRegistrationLabel"));

    [Fact]
    public async Task Loaded_ShowsTheRegistrationCodes_AndRefreshReadsThemAgain()
    {
        var view = Show(() => new RegistrationInfoView(), _fakes);
        Assert.Equal(("ACME", "DEV-1"), Codes(view));

        // A registration without a tenant code leaves the tenant label empty instead of keeping
        // the old ACME.
        _fakes.Registration = new LocalDeviceRegistration { DeviceCode = "DEV-2" };
        await view.Refresh();
        Assert.Equal(("", "DEV-2"), Codes(view));

        // With no registration at all, both labels are cleared.
        _fakes.Registration = null;
        await view.Refresh();
        Assert.Equal(("", ""), Codes(view));
    }

    [Fact]
    public void SizeMultiplier_ScalesTheSizes()
    {
        var view = Show(() => new RegistrationInfoView(), _fakes);

        view.SizeMultiplier = 1.4;

        Assert.Equal(42, Field<Border>(view, "ContainerBorder").HeightRequest, 6);
        Assert.Equal(new Thickness(28, 3.5), Field<Border>(view, "ContainerBorder").Padding);
        Assert.Equal(15.6, Field<Microsoft.Maui.Controls.Shapes.RoundRectangle>(view, "BorderShape").CornerRadius.TopLeft, 5);
        Assert.Equal(16.8, Field<Label>(view, "TenantCodeLabel").FontSize, 6);
        // The change-registration link grows by only a third of the extra 0.4, while the other
        // sizes are expected at their own scaled values.
        Assert.Equal(14 * (1 + 0.4 / 3), Field<Label>(view, "ChangeRegistrationLabel").FontSize, 6);
        Assert.Equal(18.2, Field<BoxView>(view, "Divider").HeightRequest, 6);
    }

    [Fact]
    public void ChangeRegistrationTap_RaisesTheEvent_AndNavigatesToThePageName()
    {
        var view = Show(() => new RegistrationInfoView { ChangeRegistrationPageName = "ChangeRegistration" }, _fakes);
        var raised = 0;
        view.ChangeRegistrationRequested += (sender, e) => raised++;

        TapChangeRegistration(view);

        // With a page name set, the tap both raises the event and navigates, and no warning is
        // logged.
        Assert.Equal(1, raised);
        Assert.Equal(["ChangeRegistration"], _fakes.Navigations);
        Assert.Empty(_fakes.Log);
    }

    [Fact]
    public void ChangeRegistrationTap_WithNeitherPageNameNorHandler_LogsAWarning()
    {
        var view = Show(() => new RegistrationInfoView(), _fakes);

        TapChangeRegistration(view);

        // With nothing to handle the tap, exactly one warning is logged, and it names the missing
        // property.
        Assert.Contains(nameof(RegistrationInfoView.ChangeRegistrationPageName), _fakes.Log.Single().Message);
        Assert.Empty(_fakes.Navigations);
    }

    [Fact]
    public async Task GoToChangeRegistration_WarnsWithoutANavigator_AndLogsANavigatorFailure()
    {
        // The view model is built without a navigator, so asking it to navigate logs one warning
        // instead.
        await new RegistrationInfoViewModel(_fakes, errorLogger: _fakes, changeRegistrationPageNameProvider: () => "Page")
            .GoToChangeRegistration();
        Assert.Contains("IAppNavigator is not registered", _fakes.Log.Single().Message);

        _fakes.NavigationFailure = new InvalidOperationException("No route");
        // Here the fakes also fill the navigator slot, and its NavigateTo fails with the set
        // exception. That message is expected as the latest log entry.
        await new RegistrationInfoViewModel(_fakes, null!, _fakes, _fakes, () => "Page").GoToChangeRegistration();
        Assert.Equal("No route", _fakes.Log.Last().Message);
    }
}
