/*
 * Shows a footer bar that reports network status and an optional right-side message, and holds
 * tenant and device codes for display. Status comes from an assigned INetworkStatusMonitor when
 * one is set, or else from the platform Connectivity API. Changes to the monitor, its
 * ConnectivityChanged event, the IsConnected property and handler attachment all lead into
 * UpdateConnectivityStatus, which updates the label and icon on the main thread and then
 * recomputes visibility. The bar stays hidden while online unless a right-side message is present.
 * The control is its own binding context, so its XAML binds directly to these properties.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;
using Microsoft.Maui.ApplicationModel;
using TELTATRO.MobileInfrastructure;
using TELTATRO.MobileInfrastructure.Connectivity;
using TELTATRO.MobileInfrastructure.Core.DeviceSetup;

namespace TELTATRO.Mobile.Controls
{
    public partial class ConnectivityBar : ContentView, INotifyPropertyChanged
    {
        /// <summary>
        /// Changing the message refreshes both the derived IsRightSideMessageVisible flag and the
        /// bar's visibility.
        /// </summary>
        public static readonly BindableProperty FooterRightSideMessageProperty =
            BindableProperty.Create(nameof(FooterRightSideMessage), typeof(string),
                typeof(ConnectivityBar), null, BindingMode.TwoWay,
                propertyChanged: OnRightSideMessageChanged);

        public static readonly BindableProperty TenantCodeProperty =
            BindableProperty.Create(nameof(TenantCode), typeof(string), typeof(ConnectivityBar), null, BindingMode.TwoWay);

        public static readonly BindableProperty DeviceCodeProperty =
            BindableProperty.Create(nameof(DeviceCode), typeof(string), typeof(ConnectivityBar), null, BindingMode.TwoWay);

        /// <summary>
        /// Defaults to true. Any change triggers a fresh status read, but the status shown comes
        /// from the monitor or the platform, not from this value.
        /// </summary>
        public static readonly BindableProperty IsConnectedProperty =
            BindableProperty.Create(nameof(IsConnected), typeof(bool), typeof(ConnectivityBar), true, BindingMode.TwoWay,
                propertyChanged: OnConnectionStatusChanged);

        /// <summary>
        /// Setting a monitor moves the ConnectivityChanged subscription from the old instance to
        /// the new one and refreshes the status at once.
        /// </summary>
        public static readonly BindableProperty NetworkStatusMonitorProperty =
            BindableProperty.Create(nameof(NetworkStatusMonitor), typeof(INetworkStatusMonitor),
                typeof(ConnectivityBar), null, BindingMode.TwoWay,
                propertyChanged: OnNetworkStatusMonitorChanged);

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

        public bool IsConnected
        {
            get => (bool)GetValue(IsConnectedProperty);
            set => SetValue(IsConnectedProperty, value);
        }

        public INetworkStatusMonitor NetworkStatusMonitor
        {
            get => (INetworkStatusMonitor)GetValue(NetworkStatusMonitorProperty);
            set => SetValue(NetworkStatusMonitorProperty, value);
        }

        /// <summary>
        /// Derived from FooterRightSideMessage, so it has no setter; its change notification is
        /// raised by OnRightSideMessageChanged.
        /// </summary>
        public bool IsRightSideMessageVisible
        {
            get => !string.IsNullOrEmpty(FooterRightSideMessage);
        }

        /// <summary>
        /// A plain property, so UpdateVisibility raises PropertyChanged for it by hand after each
        /// recompute.
        /// </summary>
        public bool IsConnectionStatusVisible { get; private set; } = false;

        public ConnectivityBar()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's own bindable properties rather
            // than an inherited page context.
            BindingContext = this;
        }

        private static void OnRightSideMessageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ConnectivityBar bar)
            {
                bar.OnPropertyChanged(nameof(IsRightSideMessageVisible));
                bar.UpdateVisibility();
            }
        }

        private static void OnConnectionStatusChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ConnectivityBar bar)
            {
                bar.UpdateConnectivityStatus();
            }
        }

        private static void OnNetworkStatusMonitorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ConnectivityBar bar)
            {
                // Unsubscribing the previous monitor stops it from holding a reference to this bar
                // and from updating it after replacement.
                if (oldValue is INetworkStatusMonitor oldMonitor)
                {
                    oldMonitor.ConnectivityChanged -= bar.OnConnectivityChanged;
                }

                bar.NetworkStatusMonitor = newValue as INetworkStatusMonitor;
                if (bar.NetworkStatusMonitor != null)
                {
                    bar.NetworkStatusMonitor.ConnectivityChanged += bar.OnConnectivityChanged;
                    bar.UpdateConnectivityStatus();
                }
            }
        }

        /// <summary>
        /// A null manager leaves both codes unchanged. A missing registration sets both to "Not
        /// Available", and any exception from the lookup sets both to "Error", so callers never see
        /// the failure. With TwoWay bindings these assignments flow back to bound sources.
        /// </summary>
        public async Task LoadDeviceRegistration(IDeviceRegistrationManager deviceRegistrationManager)
        {
            if (deviceRegistrationManager == null)
            {
                return;
            }

            try
            {
                var registration = await deviceRegistrationManager.GetLocalDeviceRegistration();
                if (registration != null)
                {
                    TenantCode = registration.TenantCode;
                    DeviceCode = registration.DeviceCode;
                }
                else
                {
                    TenantCode = "Not Available";
                    DeviceCode = "Not Available";
                }
            }
            catch
            {
                TenantCode = "Error";
                DeviceCode = "Error";
            }
        }

        /// <summary>
        /// Raised by the monitor. Exceptions from the update are discarded so they do not propagate
        /// into the code that raises the event.
        /// </summary>
        private void OnConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
        {
            try
            {
                UpdateConnectivityStatus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Online state is read on the calling thread and captured, and label and icon changes are
        /// queued to the main thread, where UI elements may be touched. Colours come from the
        /// application's Success and Error resources, so those keys must exist.
        /// </summary>
        private void UpdateConnectivityStatus()
        {
            if (NetworkStatusMonitor != null)
            {
                var isOnline = NetworkStatusMonitor.IsOnline;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (ConnectionStatusLabel != null)
                    {
                        // With a monitor, offline has two cases. If the monitor reports not online
                        // but the platform still reports Internet access, the text is "Server
                        // Unavailable". If the platform reports no Internet access either, the
                        // text is "Offline".
                        ConnectionStatusLabel.Text = isOnline ? "Online" : 
                            NetworkStatusMonitor.NetworkAccess == NetworkAccess.Internet ? "Server Unavailable" : "Offline";
                        ConnectionStatusLabel.TextColor = isOnline ? 
                            (Color)Application.Current!.Resources["Success"] : 
                            (Color)Application.Current!.Resources["Error"];
                    }

                    if (ConnectionStatusIcon?.Source is FontImageSource fontSource)
                    {
                        fontSource.Color = isOnline ? 
                            (Color)Application.Current!.Resources["Success"] : 
                            (Color)Application.Current!.Resources["Error"];
                        fontSource.Glyph = isOnline ? "\uf058" : "\uf057";
                    }

                    UpdateVisibility();
                });
            }
            else
            {
                // Without a monitor, only the platform decides: Internet means online, and any
                // other NetworkAccess value means offline.
                var isOnline = Connectivity.NetworkAccess == NetworkAccess.Internet;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (ConnectionStatusLabel != null)
                    {
                        ConnectionStatusLabel.Text = isOnline ? "Online" : "Offline";
                        ConnectionStatusLabel.TextColor = isOnline ? 
                            (Color)Application.Current!.Resources["Success"] : 
                            (Color)Application.Current!.Resources["Error"];
                    }

                    if (ConnectionStatusIcon?.Source is FontImageSource fontSource)
                    {
                        fontSource.Color = isOnline ? 
                            (Color)Application.Current!.Resources["Success"] : 
                            (Color)Application.Current!.Resources["Error"];
                        fontSource.Glyph = isOnline ? "\uf058" : "\uf057";
                    }

                    UpdateVisibility();
                });
            }
        }

        /// <summary>
        /// hideBar is true when online. Example: online with message "Syncing" sets
        /// IsConnectionStatusVisible false but keeps the bar visible. Online with an empty message
        /// hides the whole bar. Offline shows the bar and the status whatever the message.
        /// </summary>
        private void UpdateVisibility()
        {
            bool hideBar = NetworkStatusMonitor?.IsOnline ?? Connectivity.NetworkAccess == NetworkAccess.Internet;
            bool hasRightSideMessage = !string.IsNullOrEmpty(FooterRightSideMessage);
            
            IsConnectionStatusVisible = !hideBar;
            OnPropertyChanged(nameof(IsConnectionStatusVisible));
            
            this.IsVisible = !hideBar || hasRightSideMessage;
        }

        /// <summary>
        /// A non-null handler means the control now has a platform view, so the status is refreshed
        /// and the monitor subscription is made sure of.
        /// </summary>
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            if (Handler != null)
            {
                UpdateConnectivityStatus();

                if (NetworkStatusMonitor != null)
                {
                    // The monitor's change callback may have subscribed already: one subscription
                    // is kept, so that a replacement detaches the old monitor fully.
                    NetworkStatusMonitor.ConnectivityChanged -= OnConnectivityChanged;
                    NetworkStatusMonitor.ConnectivityChanged += OnConnectivityChanged;
                }
            }
        }

        /// <summary>
        /// Removing the bar from the visual tree drops its monitor subscription so the monitor no
        /// longer references it. OnHandlerChanged subscribes again whenever a non-null handler is
        /// set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent == null && NetworkStatusMonitor != null)
            {
                NetworkStatusMonitor.ConnectivityChanged -= OnConnectivityChanged;
            }
        }
    }
}
