using Host;
using TELTATRO.Mobile.Controls.Views.BasePages;
using TELTATRO.Mobile.Controls.Views.ViewsPartial;
using static TELTATRO.Mobile.Controls.Tests.TestHost;

namespace TELTATRO.Mobile.Controls.Tests;

public class ScrollingPageBaseTests
{
    /// <summary>
    /// Every page opened in one test shares this instance, so navigations and log entries pile up
    /// across pages.
    /// </summary>
    private readonly Fakes _fakes = new();
    /// <summary>
    /// Its Change method raises ConnectivityChanged, which lets a test take the page offline.
    /// </summary>
    private readonly FakeMonitor _monitor = new();

    /// <summary>
    /// The defaults give both footer tabs a page name; passing null leaves a tab with none.
    /// </summary>
    private TestPage Open(string? offlineSyncPageName = "OfflineData", string? homePageName = "Home")
    {
        TestPage? page = null;
        // The page is created by the app's window, so the local is assigned only when Start runs
        // the factory.
        Start(_fakes, () => page = new TestPage(_fakes, _monitor, offlineSyncPageName, homePageName));
        return page!;
    }

    /// <summary>
    /// Takes the first label in the tree whose text matches, so a tab is found by its visible
    /// caption.
    /// </summary>
    private static void TapTab(Page page, string text) => DeviceHost.Tap(Find<Label>(page, label => label.Text == text));

    [Fact]
    public void PageContentAndHeaderSettings_ReachTheirViews()
    {
        var page = Open();
        var content = new Label();
        page.PageContent = content;
        page.HeaderTitle = "Checklist";

        var header = Find<HeaderViewWithLogo>(page);
        // Page content is wrapped in a ContentView that sits inside the page's ScrollView.
        Assert.Same(content, ((ContentView)Find<ScrollView>(page).Content).Content);
        Assert.Equal("Checklist", Field<Label>(header, "HeaderTitleLabel").Text);
        Assert.True(Field<Image>(header, "PoweredByImage").IsVisible);
        Assert.True(Field<Border>(header, "ProfileAvatarBorder").IsVisible);
        // The avatar shows by default and follows IsProfileVisible afterwards.
        page.IsProfileVisible = false;
        Assert.False(Field<Border>(header, "ProfileAvatarBorder").IsVisible);
    }

    [Fact]
    public void MonitorGoingOffline_ShowsTheBarStatus()
    {
        var page = Open();
        var bar = Find<ConnectivityBar>(page);
        Assert.False(bar.IsVisible);

        // Reporting no network access raises the event, and the bar becomes visible with an
        // Offline status.
        _monitor.Change(false, NetworkAccess.None);

        Assert.True(bar.IsVisible);
        Assert.Equal("Offline", Field<Label>(bar, "ConnectionStatusLabel").Text);
    }

    [Fact]
    public void ShowError_ShowsTheMessage_AndASecondOverlayReplacesTheFirst()
    {
        var page = Open();
        page.ShowError("Sync failed");
        var panel = Find<ErrorPanel>(page);
        Assert.True(panel.IsVisible);
        Assert.Equal("Sync failed", panel.ErrorMessage);

        var first = new BoxView();
        var second = new BoxView();
        page.PageOverlay = first;
        // Setting a second overlay removes the first from the page grid. The new overlay goes
        // last, so it draws on top, and it spans four rows.
        page.PageOverlay = second;
        var grid = (Grid)page.Content;
        Assert.DoesNotContain(first, grid.Children);
        Assert.Same(second, grid.Children.Last());
        Assert.Equal(4, Grid.GetRowSpan(second));
    }

    [Fact]
    public void FooterTabs_NavigateToTheGivenPages_AndDoNothingWithoutNames()
    {
        var page = Open();
        TapTab(page, "Home");
        TapTab(page, "Offline Data");
        Assert.Equal(["Home", "OfflineData"], _fakes.Navigations);

        // This second page shares the fakes, so its unnamed tabs must leave the count at the two
        // navigations already made.
        var unnamed = Open(null, null);
        TapTab(unnamed, "Home");
        TapTab(unnamed, "Offline Data");
        Assert.Equal(2, _fakes.Navigations.Count);
    }

    [Fact]
    public void FailedNavigation_IsLoggedUnderTheTenantCode_AndShown()
    {
        // Every navigation now fails, so the tab tap logs the exception under the registered
        // tenant code and shows it in the error panel.
        _fakes.NavigationFailure = new InvalidOperationException("No route");
        var page = Open();
        TapTab(page, "Home");
        Assert.Equal(("No route", "ACME"), _fakes.Log.Single());
        Assert.Equal("No route", Find<ErrorPanel>(page).ErrorMessage);

        // Without a registration, the log entry uses UNKNOWN as its tenant code. Last is checked
        // because the first failure is still in the log.
        _fakes.Registration = null;
        TapTab(Open(), "Offline Data");
        Assert.Equal(("No route", "UNKNOWN"), _fakes.Log.Last());
    }

    [Fact]
    public void AvatarTapAndLogoDoubleTap_RaiseThePageEvents()
    {
        var page = Open();
        var raised = new List<string>();
        page.HeaderProfileTapped += (sender, e) => raised.Add("profile");
        page.HeaderLogoDoubleTapped += (sender, e) => raised.Add("logo");
        var header = Find<HeaderViewWithLogo>(page);

        DeviceHost.Tap(Field<Image>(header, "ProfileIconImage"));
        // A tap count of 2 makes a double tap on the logo.
        DeviceHost.Tap(Field<Image>(header, "LogoImage"), 2);

        Assert.Equal(["profile", "logo"], raised);
    }

    [Fact]
    public void ShownPage_RunsOnParametersSet_AndTakesTheRegistrationCodes()
    {
        var page = Open();

        // Showing the page runs OnParametersSet once and loads the registration, and its device
        // code also reaches the connectivity bar.
        Assert.Equal(1, page.ParametersSetCount);
        Assert.Equal("ACME", page.TenantCode);
        Assert.Equal("DEV-1", page.DeviceCode);
        Assert.Equal("DEV-1", Find<ConnectivityBar>(page).DeviceCode);
    }

    /// <summary>
    /// Passes the fakes for three service slots and the monitor for connectivity, and counts
    /// parameter-set calls so a test can see the hook ran.
    /// </summary>
    private sealed class TestPage(Fakes fakes, FakeMonitor monitor, string? offlineSyncPageName, string? homePageName)
        : ScrollingPageBase(fakes, monitor, fakes, fakes, offlineSyncPageName, homePageName)
    {
        public int ParametersSetCount { get; private set; }

        protected override void OnParametersSet() => ParametersSetCount++;
    }
}
