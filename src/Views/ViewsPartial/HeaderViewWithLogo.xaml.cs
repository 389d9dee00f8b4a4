/*
 * A header bar control that shows an optional title, a "powered by" image, a profile avatar and a
 * brand logo. Bindable properties drive the visibility of named XAML elements through static
 * change callbacks, and tap gestures are re-raised as public events. The configuration service is
 * resolved in the constructor and used later by the Loaded handler. That handler picks the logo
 * from the cached environment configuration, or uses a bundled image.
 */
using TELTATRO.MobileInfrastructure.Configuration;

namespace TELTATRO.Mobile.Controls.Views.ViewsPartial
{
    using System;
    using System.ComponentModel;
    using Microsoft.Maui.Controls;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Maui;

    public partial class HeaderViewWithLogo : ContentView, INotifyPropertyChanged
    {
        private string _externalTitle;
        private IConfigurationService _configurationService;

        #region ContentView

        /// <summary>
        /// There is no default value, so HeaderTitle starts as null. Until a value is set, the
        /// title label keeps the visibility declared in XAML.
        /// </summary>
        public static readonly BindableProperty HeaderTitleProperty = BindableProperty.Create(
            propertyName: "HeaderTitle",
            returnType: typeof(string),
            declaringType: typeof(HeaderViewWithLogo),
            propertyChanged: OnHeaderTitlePropertyChanged);

        /// <summary>
        /// MAUI runs propertyChanged only when the value actually changes. Setting false over the
        /// default false therefore leaves PoweredByImage at its XAML visibility.
        /// </summary>
        public static readonly BindableProperty IsPowerByVisibleProperty = BindableProperty.Create(
            propertyName: "IsPowerByVisible",
            returnType: typeof(bool),
            declaringType: typeof(HeaderViewWithLogo),
            defaultValue: false,
            propertyChanged: OnIsPowerByVisiblePropertyChanged);

        public event EventHandler? ProfileTapped;
        public event EventHandler? LogoDoubleTapped;

        public HeaderViewWithLogo()
        {
            InitializeComponent();
            // GetRequiredService throws if IConfigurationService is not registered, so the control
            // cannot be constructed without that registration. This runs after
            // InitializeComponent, which creates the named elements the handlers use.
            _configurationService = IPlatformApplication.Current.Services.GetRequiredService<IConfigurationService>();
        }

        private static void OnHeaderTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var headerView = bindable as HeaderViewWithLogo;
            // A null title fails the string pattern, so setting null leaves the label's visibility
            // unchanged. An empty string hides the label.
            if (headerView != null && newValue is string headerTitle)
            {
                headerView.HeaderTitleLabel.IsVisible = !string.IsNullOrEmpty(headerTitle);
            }
        }

        private static void OnIsPowerByVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var headerView = bindable as HeaderViewWithLogo;
            if (headerView != null && newValue is bool isPowerByVisible)
            {
                headerView.PoweredByImage.IsVisible = isPowerByVisible;
            }
        }

        public static readonly BindableProperty ProfileInitialsProperty = BindableProperty.Create(
            propertyName: "ProfileInitials",
            returnType: typeof(string),
            declaringType: typeof(HeaderViewWithLogo),
            defaultValue: "OD",
            propertyChanged: OnProfileInitialsPropertyChanged);

        /// <summary>
        /// This works the same way as IsPowerByVisible: a change to true shows ProfileAvatarBorder,
        /// and a later change to false hides it.
        /// </summary>
        public static readonly BindableProperty IsProfileVisibleProperty = BindableProperty.Create(
            propertyName: "IsProfileVisible",
            returnType: typeof(bool),
            declaringType: typeof(HeaderViewWithLogo),
            defaultValue: false,
            propertyChanged: OnIsProfileVisiblePropertyChanged);

        private static void OnProfileInitialsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        private static void OnIsProfileVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var headerView = bindable as HeaderViewWithLogo;
            if (headerView != null && newValue is bool isProfileVisible)
            {
                headerView.ProfileAvatarBorder.IsVisible = isProfileVisible;
            }
        }

        public string HeaderTitle
        {
            get { return (string)GetValue(HeaderTitleProperty); }
            set { SetValue(HeaderTitleProperty, value); }
        }

        public bool IsPowerByVisible
        {
            get { return (bool)GetValue(IsPowerByVisibleProperty); }
            set { SetValue(IsPowerByVisibleProperty, value); }
        }

        public string ProfileInitials
        {
            get { return (string)GetValue(ProfileInitialsProperty); }
            set { SetValue(ProfileInitialsProperty, value); }
        }

        public bool IsProfileVisible
        {
            get { return (bool)GetValue(IsProfileVisibleProperty); }
            set { SetValue(IsProfileVisibleProperty, value); }
        }

        private void OnProfileTapped(object sender, TappedEventArgs e)
        {
            // Subscribers receive this control as the sender and EventArgs.Empty, not the
            // gesture's TappedEventArgs.
            this.ProfileTapped?.Invoke(this, EventArgs.Empty);
        }

        private void OnLogoDoubleTapped(object sender, TappedEventArgs e)
        {
            this.LogoDoubleTapped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This is async void because it is an event handler. It runs each time Loaded fires, so
        /// the logo source is set again on every load.
        /// </summary>
        private async void HeaderViewWithLogo_OnLoaded(object sender, EventArgs e)
        {
            try
            {
                // The cached configuration is tried first, and only a null result falls back to
                // the cached-or-default variant.
                var appEnvironmentConfiguration = await _configurationService.GetCachedAppEnvironmentConfiguration();
                if (appEnvironmentConfiguration == null)
                {
                    appEnvironmentConfiguration = _configurationService.GetCachedAppEnvironmentConfigurationOrDefault();
                }
                // The null-conditional chain covers a missing configuration or brand section. Only
                // a non-empty URL reaches the Uri branch.
                if (!string.IsNullOrEmpty(appEnvironmentConfiguration?.BrandConfiguration?.LogoURL))
                {
                    // new Uri throws for a relative or malformed string. The catch below absorbs
                    // that, leaving LogoImage.Source as it was before this handler ran.
                    this.LogoImage.Source = ImageSource.FromUri(new Uri(appEnvironmentConfiguration.BrandConfiguration.LogoURL));
                }
                else
                {
                    // The string is implicitly converted to a file ImageSource that refers to a
                    // bundled image.
                    this.LogoImage.Source = "brand_logo.png";
                }
            }
            catch (Exception exception)
            {

            }
        }
        #endregion

    }
}
