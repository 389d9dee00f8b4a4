/*
 * A page header control that exposes a title and a visibility flag as bindable properties, and
 * whose click handler asks the app's navigator service, resolved once at construction, to go back.
 */
using System;
using System.ComponentModel;
using TELTATRO.MobileInfrastructure.Navigation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TELTATRO.Mobile.Controls.Views.ViewsPartial
{
    public partial class HeaderViewWithBackNav : ContentView, INotifyPropertyChanged
    {
        private readonly IAppNavigator _appNavigator;
        private string? _externalTitle;

        #region Bindable Props
        /// <summary>
        /// Backs HeaderTitle so XAML bindings can set it; the default is null.
        /// </summary>
        public static readonly BindableProperty HeaderTitleProperty =
            BindableProperty.Create(
                nameof(HeaderTitle),
                typeof(string),
                typeof(HeaderViewWithBackNav),
                default(string),
                propertyChanged: OnHeaderTitlePropertyChanged);


        /// <summary>
        /// Backs IsPowerByVisible; unless a binding or setter changes it, the flag stays false.
        /// </summary>
        public static readonly BindableProperty IsPowerByVisibleProperty =
            BindableProperty.Create(
                nameof(IsPowerByVisible),
                typeof(bool),
                typeof(HeaderViewWithBackNav),
                false);
        #endregion

        public HeaderViewWithBackNav()
        {
            // Resolves the navigator from the running app's service container, and
            // GetRequiredService throws if no IAppNavigator is registered.
            _appNavigator = IPlatformApplication.Current!.Services.GetRequiredService<IAppNavigator>();

            InitializeComponent();
        }

        private static void OnHeaderTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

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

        /// <summary>
        /// The handler is async void because event handlers must return void, so GoBack runs
        /// without the caller awaiting it.
        /// </summary>
        private async void OnBackButtonClicked(object sender, EventArgs e)
        {
            await _appNavigator.GoBack();
        }
    }
}
