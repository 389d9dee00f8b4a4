/*
 * Builds a page shell as a four-row grid: a logo header, a connectivity bar, a scrolling content
 * area and a two-tab footer, with an error panel and an optional overlay layered on top. Derived
 * pages or XAML supply the body through PageContent and the overlay through PageOverlay. The
 * header and connectivity bar read the page's bindable properties through bindings whose source is
 * the page itself. On appearing, the page loads the local device registration to fill the tenant
 * and device codes. The footer tabs navigate to page names given to the constructor, and
 * navigation failures are logged and shown in the error panel.
 */
using TELTATRO.Common.Logging;
using TELTATRO.Mobile.Controls.Views.ViewsPartial;
using TELTATRO.MobileInfrastructure.Connectivity;
using TELTATRO.MobileInfrastructure.Core.DeviceSetup;
using TELTATRO.MobileInfrastructure.Navigation;
using System;
using System.Collections.Generic;

namespace TELTATRO.Mobile.Controls.Views.BasePages
{
    public class ScrollingPageBase : ContentPage
    {
        private readonly IDeviceRegistrationManager _deviceRegistrationManager;
        /// <summary>
        /// This and the home page name below are the navigation targets for the footer tabs; null
        /// or empty makes the matching tab do nothing when tapped.
        /// </summary>
        private readonly string _offlineSyncPageName;
        private readonly string _homePageName;
        /// <summary>
        /// Sits inside the scroll view and holds whatever PageContent is set to; it is created in
        /// the constructor before BuildLayout places it in the grid.
        /// </summary>
        private readonly ContentView _contentPlaceholder;
        /// <summary>
        /// Shares the content row with the scroll view and is added to the grid after it, so it
        /// draws above the scrolling content.
        /// </summary>
        private readonly ErrorPanel _errorPanelControl;
        /// <summary>
        /// Not readonly because BuildLayout assigns it rather than the constructor body; it is null
        /// until then, which the overlay change handler checks.
        /// </summary>
        private Grid _rootGrid;
        public IErrorLogger ErrorLogger { get; }
        public IAppNavigator AppNavigator { get; }
        /// <summary>
        /// Changes are pushed into the content placeholder by OnPageContentChanged, so the view
        /// shows up without the getter ever being read.
        /// </summary>
        public static readonly BindableProperty PageContentProperty = BindableProperty.Create(
            propertyName: "PageContent",
            returnType: typeof(View),
            declaringType: typeof(ScrollingPageBase),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnPageContentChanged);

        public View PageContent
        {
            get => (View)GetValue(PageContentProperty);
            set => SetValue(PageContentProperty, value);
        }

        /// <summary>
        /// Overlay view laid across all four rows of the root grid; setting a new one removes the
        /// previous overlay from the grid first.
        /// </summary>
        public static readonly BindableProperty PageOverlayProperty = BindableProperty.Create(
        propertyName: "PageOverlay",
        returnType: typeof(View),
        declaringType: typeof(ScrollingPageBase),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: OnPageOverlayChanged);

        public View PageOverlay
        {
            get => (View)GetValue(PageOverlayProperty);
            set => SetValue(PageOverlayProperty, value);
        }

        public static readonly BindableProperty HeaderTitleProperty = BindableProperty.Create(
        propertyName: "HeaderTitle",
        returnType: typeof(string),
        declaringType: typeof(ScrollingPageBase),
        defaultValue: "WorkStream");

        public static readonly BindableProperty IsPowerByVisibleProperty = BindableProperty.Create(
            nameof(IsPowerByVisible),
            typeof(bool),
            typeof(ScrollingPageBase),
            true);

        public static readonly BindableProperty FooterRightSideMessageProperty = BindableProperty.Create(
            nameof(FooterRightSideMessage),
            typeof(string),
            typeof(ScrollingPageBase));

        /// <summary>
        /// Tenant and device codes are filled from the local device registration in OnAppearing and
        /// reach the connectivity bar through bindings.
        /// </summary>
        public static readonly BindableProperty TenantCodeProperty = BindableProperty.Create(
            nameof(TenantCode),
            typeof(string),
            typeof(ScrollingPageBase));

        public static readonly BindableProperty DeviceCodeProperty = BindableProperty.Create(
            nameof(DeviceCode),
            typeof(string),
            typeof(ScrollingPageBase));

        /// <summary>
        /// The constructor sets this from its argument, and the connectivity bar receives it
        /// through a binding made in BuildLayout.
        /// </summary>
        public static readonly BindableProperty NetworkStatusMonitorProperty = BindableProperty.Create(
            nameof(NetworkStatusMonitor),
            typeof(INetworkStatusMonitor),
            typeof(ScrollingPageBase));

        public static readonly BindableProperty ProfileInitialsProperty = BindableProperty.Create(
            nameof(ProfileInitials),
            typeof(string),
            typeof(ScrollingPageBase),
            string.Empty);

        public static readonly BindableProperty IsProfileVisibleProperty = BindableProperty.Create(
            nameof(IsProfileVisible),
            typeof(bool),
            typeof(ScrollingPageBase),
            true);

        public string HeaderTitle
        {
            get => (string)GetValue(HeaderTitleProperty);
            set => SetValue(HeaderTitleProperty, value);
        }

        public bool IsPowerByVisible
        {
            get => (bool)GetValue(IsPowerByVisibleProperty);
            set => SetValue(IsPowerByVisibleProperty, value);
        }

        public string FooterRightSideMessage
        {
            get => (string)GetValue(FooterRightSideMessageProperty);
            set => SetValue(FooterRightSideMessageProperty, value);
        }

        public string TenantCode
        {
            get => (string)GetValue(TenantCodeProperty);
            set => SetValue(TenantCodeProperty, value);
        }

        public string DeviceCode
        {
            get => (string)GetValue(DeviceCodeProperty);
            set => SetValue(DeviceCodeProperty, value);
        }

        public INetworkStatusMonitor NetworkStatusMonitor
        {
            get => (INetworkStatusMonitor)GetValue(NetworkStatusMonitorProperty);
            set => SetValue(NetworkStatusMonitorProperty, value);
        }

        public string ProfileInitials
        {
            get => (string)GetValue(ProfileInitialsProperty);
            set => SetValue(ProfileInitialsProperty, value);
        }

        public bool IsProfileVisible
        {
            get => (bool)GetValue(IsProfileVisibleProperty);
            set => SetValue(IsProfileVisibleProperty, value);
        }

        /// <summary>
        /// Re-raised from the header view with the page as sender and empty args, so subscribers
        /// never see the header view itself.
        /// </summary>
        public event EventHandler HeaderProfileTapped;
        public event EventHandler HeaderLogoDoubleTapped;

        public ScrollingPageBase(
 IErrorLogger errorLogger,
 INetworkStatusMonitor networkStatusMonitor,
IAppNavigator appNavigator,
           IDeviceRegistrationManager deviceRegistrationManager,
string? offlineSyncPageName = null,
string? homePageName = null)
        {
            _deviceRegistrationManager = deviceRegistrationManager;
            _offlineSyncPageName = offlineSyncPageName;
            _homePageName = homePageName;
            ErrorLogger = errorLogger;
            AppNavigator = appNavigator;
            // BuildLayout adds both the placeholder and the error panel to the grid, so they must
            // be created before it runs.
            _contentPlaceholder = new ContentView();
            _errorPanelControl = new ErrorPanel();
            BuildLayout();
            // Set after BuildLayout, so the connectivity bar's binding already exists and takes
            // the value as it is assigned.
            NetworkStatusMonitor = networkStatusMonitor;
            // OnParametersSet is reached only through this subscription, each time the page gets a
            // handler.
            HandlerChanged += OnHandlerChanged;
        }

        private void BuildLayout()
        {
            // A dynamic resource, so replacing BackgroundBrush in the app resources repaints the
            // page without rebuilding it.
            SetDynamicResource(BackgroundProperty, "BackgroundBrush");

            var headerView = new HeaderViewWithLogo();
            // Each binding names the page as its source, so the header follows the page's own
            // properties regardless of the page's BindingContext.
            headerView.SetBinding(
             HeaderViewWithLogo.HeaderTitleProperty,
             new Binding(nameof(HeaderTitle), source: this));
            headerView.SetBinding(
                HeaderViewWithLogo.IsPowerByVisibleProperty,
                new Binding(nameof(IsPowerByVisible), source: this));
            headerView.SetBinding(
             HeaderViewWithLogo.IsProfileVisibleProperty,
             new Binding(nameof(IsProfileVisible), source: this));
            headerView.SetBinding(
              HeaderViewWithLogo.ProfileInitialsProperty,
              new Binding(nameof(ProfileInitials), source: this));
            // The header's events are relayed outward through the page's own events rather than
            // exposing the header view.
            headerView.ProfileTapped += OnHeaderProfileTapped;
            headerView.LogoDoubleTapped += OnHeaderLogoDoubleTapped;

            var connectivityBar = new ConnectivityBar
            {
                VerticalOptions = LayoutOptions.Start
            };
            connectivityBar.SetBinding(
                ConnectivityBar.DeviceCodeProperty,
                new Binding(nameof(DeviceCode), source: this));
            connectivityBar.SetBinding(
                ConnectivityBar.TenantCodeProperty,
                new Binding(nameof(TenantCode), source: this));
            connectivityBar.SetBinding(
                ConnectivityBar.FooterRightSideMessageProperty,
                new Binding(nameof(FooterRightSideMessage), source: this));
            connectivityBar.SetBinding(
                ConnectivityBar.NetworkStatusMonitorProperty,
                new Binding(nameof(NetworkStatusMonitor), source: this));

            var scrollView = new ScrollView
            {
                Content = _contentPlaceholder
            };

            var footer = BuildFooter();

            // Rows are header, connectivity bar, scrolling content and footer; the error panel
            // deliberately shares the content row.
            Grid.SetRow(headerView, 0);
            Grid.SetRow(connectivityBar, 1);
            Grid.SetRow(scrollView, 2);
            Grid.SetRow(footer, 3);
            Grid.SetRow(_errorPanelControl, 2);

            // Only the content row is Star, so it takes whatever height remains after the header,
            // bar and footer size to their content, and the scroll view scrolls inside that space.
            _rootGrid = new Grid
            {
                RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                Children =
                    {
                        headerView,
                        connectivityBar,
                        scrollView,
                        footer,
                        _errorPanelControl
                    }
            };

            Content = _rootGrid;
        }

        private Border BuildFooter()
        {
            // The negative Y offset casts the shadow upward, onto the content just above the
            // footer.
            var shadow = new Shadow
            {
                Opacity = 0.08f,
                Radius = 6,
                Offset = new Point(0, -2)
            };
            shadow.SetDynamicResource(Shadow.BrushProperty, "ShadowLight");

            var divider = new BoxView
            {
                Margin = new Thickness(12, 0),
                HeightRequest = 24,
                VerticalOptions = LayoutOptions.Center
            };
            divider.SetDynamicResource(StyleProperty, "DividerVertical");

            // Both tabs come from one builder; the colour key sets icon and label colour together
            // and is fixed per tab here.
            var homeTab = BuildNavTab("\uf015", "Home", "Primary", OnHomeTapped);
            var offlineTab = BuildNavTab("\uf02b", "Offline Data", "TextMuted", OnOfflineDataTapped);

            Grid.SetColumn(homeTab, 0);
            Grid.SetColumn(divider, 1);
            Grid.SetColumn(offlineTab, 2);

            // Two Star columns around an Auto divider column give each tab an equal share of the
            // width left after padding and the divider.
            var grid = new Grid
            {
                Padding = new Thickness(24, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                ColumnSpacing = 0,
                HeightRequest = 56,
                Children = { homeTab, divider, offlineTab }
            };

            // Only the top-left and top-right corners get a radius of 20; the bottom corners stay
            // square.
            var border = new Border
            {
                Padding = 0,
                StrokeThickness = 0,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                {
                    CornerRadius = new CornerRadius(20, 20, 0, 0)
                },
                Shadow = shadow,
                Content = grid
            };
            border.SetDynamicResource(BackgroundProperty, "SurfaceBrush");
            return border;
        }

        private static View BuildNavTab(
            string glyph,
            string label,
            string colorKey,
            EventHandler<TappedEventArgs> onTapped)
        {
            // The glyph is drawn from the FontAwesome font family, so each glyph string must be a
            // code point available in that font.
            var fontSource = new FontImageSource
            {
                FontFamily = "FontAwesome",
                Glyph = glyph,
                Size = 24
            };
            // Bound as a dynamic resource so the icon colour follows theme changes; the label
            // below uses the same key to match.
            fontSource.SetDynamicResource(FontImageSource.ColorProperty, colorKey);

            var icon = new Image
            {
                Source = fontSource,
                HeightRequest = 24,
                HorizontalOptions = LayoutOptions.Center
            };

            var labelView = new Label
            {
                Text = label,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 4, 0, 0)
            };
            labelView.SetDynamicResource(Label.TextColorProperty, colorKey);

            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children = { icon, labelView }
            };

            // The recognizer sits on the padded outer grid, so taps just around the icon and label
            // also trigger navigation.
            var tap = new TapGestureRecognizer();
            tap.Tapped += onTapped;

            return new Grid
            {
                Padding = new Thickness(5,5),
                Children = { stack },
                GestureRecognizers = { tap }
            };
        }

        /// <summary>
        /// Hook for derived pages, called from OnHandlerChanged each time the page gains a non-null
        /// handler, which can happen more than once.
        /// </summary>
        protected virtual void OnParametersSet() { }

        private void OnHandlerChanged(object sender, EventArgs e)
        {
            // Handler becomes null when the page is detached, so the hook runs only on attach.
            if (Handler is not null)
            {
                OnParametersSet();
            }
        }

        /// <summary>
        /// async void: the base call runs first, and the registration lookup finishes after the
        /// page is already showing.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var registration = await _deviceRegistrationManager.GetLocalDeviceRegistration();
            // With no registration, the codes keep their previous values, which are null on the
            // first appearance.
            if (registration != null)
            {
                TenantCode = registration.TenantCode;
                DeviceCode = registration.DeviceCode;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // From here on, handler changes no longer call OnParametersSet even if the page
            // appears again, because the subscription is made only in the constructor.
            HandlerChanged -= OnHandlerChanged;
        }

        private static void OnPageContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (ScrollingPageBase)bindable;
            if (page._contentPlaceholder is not null)
            {
                // A value that is not a View becomes null through the as cast, which clears the
                // content area.
                page._contentPlaceholder.Content = newValue as View;
            }
        }

        private static void OnPageOverlayChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (ScrollingPageBase)bindable;
            // An overlay set while the grid is null is not added to the grid, even after the grid
            // is built later.
            if (page._rootGrid is null)
            {
                return;
            }

            if (oldValue is View oldOverlay)
            {
                page._rootGrid.Children.Remove(oldOverlay);
            }

            if (newValue is View overlay)
            {
                // Row 0 with a span of 4 covers header through footer; being added last, it draws
                // above every other child, the error panel included.
                Grid.SetRow(overlay, 0);
                Grid.SetRowSpan(overlay, 4);
                page._rootGrid.Children.Add(overlay);
            }
        }

        /// <summary>
        /// Only sets the panel's message text; how and when it is displayed is decided inside
        /// ErrorPanel.
        /// </summary>
        public void ShowError(string message) => _errorPanelControl.ErrorMessage = message;

        private void OnHeaderProfileTapped(object? sender, EventArgs e)
        {
            HeaderProfileTapped?.Invoke(this, EventArgs.Empty);
        }


        private void OnHeaderLogoDoubleTapped(object? sender, EventArgs e)
        {
            HeaderLogoDoubleTapped?.Invoke(this, EventArgs.Empty);
        }
        private async void OnOfflineDataTapped(object? sender, TappedEventArgs e)
        {
            // Returns silently when no page name was passed to the constructor.
            if (string.IsNullOrEmpty(_offlineSyncPageName)) return;

            try
            {
                await AppNavigator.NavigateTo(_offlineSyncPageName, null!);
            }
            catch (Exception ex)
            {
                // TenantCode can still be null if the registration has not loaded yet, so UNKNOWN
                // is logged in its place; the message then goes to the error panel.
                ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(TenantCode ?? "UNKNOWN"));
                ShowError(ex.Message);
            }
        }

        private async void OnHomeTapped(object? sender, TappedEventArgs e)
        {
            // Same flow as the offline tab: no target means nothing happens, and failures are
            // logged and shown rather than escaping this async void handler.
            if (string.IsNullOrEmpty(_homePageName)) return;

            try
            {
                await AppNavigator.NavigateTo(_homePageName, null!);
            }
            catch (Exception ex)
            {
                ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(TenantCode ?? "UNKNOWN"));
                ShowError(ex.Message);
            }
        }
    }
}
