/*
 * Checks the two header views. For the logo header it covers the title, flag visibility, tap
 * events and the source of its logo. For the back-navigation header it covers the title and the
 * Back button's call to the navigator. Views are reached by their named fields or by tree search,
 * and taps are delivered through DeviceHost.Tap.
 */
using Host;
using TELTATRO.Mobile.Controls.Views.ViewsPartial;
using TELTATRO.MobileInfrastructure.Configuration;
using static TELTATRO.Mobile.Controls.Tests.TestHost;

namespace TELTATRO.Mobile.Controls.Tests;

public class HeaderViewWithLogoTests
{
    /// <summary>
    /// Builds a configuration whose brand has the given logo URL; null means no URL.
    /// </summary>
    private static AppEnvironmentConfiguration Brand(string? logoUrl) => new() { BrandConfiguration = new() { LogoURL = logoUrl } };

    [Fact]
    public void TitleAndFlags_ShowTheirViews()
    {
        var header = Show(() => new HeaderViewWithLogo());
        var title = Field<Label>(header, "HeaderTitleLabel");

        header.HeaderTitle = "Jobs";
        Assert.Equal(("Jobs", true), (title.Text, title.IsVisible));
        header.HeaderTitle = "";
        // An empty title hides the label.
        Assert.False(title.IsVisible);

        header.IsPowerByVisible = true;
        header.IsProfileVisible = true;
        Assert.True(Field<Image>(header, "PoweredByImage").IsVisible);
        Assert.True(Field<Border>(header, "ProfileAvatarBorder").IsVisible);
    }

    [Fact]
    public void AvatarTap_AndOnlyADoubleTapOnTheLogo_RaiseTheirEvents()
    {
        var header = Show(() => new HeaderViewWithLogo());
        var raised = new List<string>();
        header.ProfileTapped += (sender, e) => raised.Add("profile");
        header.LogoDoubleTapped += (sender, e) => raised.Add("logo");

        DeviceHost.Tap(Field<Image>(header, "LogoImage"));
        // A single tap on the logo raises nothing, because DeviceHost.Tap delivers only to
        // recognizers whose required tap count matches.
        Assert.Empty(raised);
        DeviceHost.Tap(Field<Image>(header, "LogoImage"), 2);
        DeviceHost.Tap(Field<Image>(header, "ProfileIconImage"));
        Assert.Equal(["logo", "profile"], raised);
    }

    [Fact]
    public void Loaded_TakesTheLogoFromTheConfiguration_OrTheBundledImage()
    {
        // Each call builds a new header with the given fakes and returns the logo's URI, or null
        // when the source is not a URI image.
        Uri? Logo(Fakes fakes) =>
            (Field<Image>(Show(() => new HeaderViewWithLogo(), fakes), "LogoImage").Source as UriImageSource)?.Uri;

        Assert.Equal(new Uri("https://cdn.test/cached.png"), Logo(new Fakes { Cached = Brand("https://cdn.test/cached.png") }));
        // This case sets only Default and expects its URL, so the default configuration is
        // consulted when the cached one gives none.
        Assert.Equal(new Uri("https://cdn.test/default.png"), Logo(new Fakes { Default = Brand("https://cdn.test/default.png") }));

        var header = Show(() => new HeaderViewWithLogo(), new Fakes { Cached = Brand(null) });
        // A cached configuration with no URL falls back to the bundled brand_logo.png file.
        Assert.Equal("brand_logo.png", ((FileImageSource)Field<Image>(header, "LogoImage").Source).File);
    }
}

public class HeaderViewWithBackNavTests
{
    [Fact]
    public void Title_Shows()
    {
        var header = Show(() => new HeaderViewWithBackNav { HeaderTitle = "Details" });
        Assert.Equal("Details", Find<Label>(header).Text);
    }

    [Fact]
    public void BackButton_AsksTheNavigatorToGoBack()
    {
        var fakes = new Fakes();
        var header = Show(() => new HeaderViewWithBackNav(), fakes);

        Find<Button>(header).SendClicked();

        // The fake navigator records a go-back as "back".
        Assert.Equal(["back"], fakes.Navigations);
    }
}
