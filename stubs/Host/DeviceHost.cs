// Stands in for the device platform that MAUI has on a phone: it starts a built MauiApp as a
// platform does (dispatcher, main thread, network state, window, handlers, animation clock) and
// delivers taps as a touch screen would.
using System.Reflection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;

namespace Host;

public static class DeviceHost
{
    private static readonly MethodInfo SendTapped =
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

    /// <summary>The device's network state; setting its NetworkAccess raises ConnectivityChanged.</summary>
    public static DeviceConnectivity Connectivity { get; private set; } = new();

    /// <summary>Starts the app and returns the window that the platform made for it.</summary>
    public static Window Start(MauiApp app)
    {
        DispatcherProvider.SetCurrent(new CallingThreadDispatcher());
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, [(Func<bool>)(() => true), (Action<Action>)(action => action())]);
        Connectivity = new DeviceConnectivity();
        typeof(Microsoft.Maui.Networking.Connectivity).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, [Connectivity]);

        var context = new MauiContext(new WindowServices(app.Services));
        var platformApplication = new DevicePlatformApplication(context.Services);
        IPlatformApplication.Current = platformApplication;
        var window = (Window)platformApplication.Application.CreateWindow(new ActivationState(context));
        foreach (var element in ((IVisualTreeElement)window).GetVisualTreeDescendants().OfType<Element>())
        {
            AttachHandler(element, context);
        }
        window.DescendantAdded += (sender, e) => AttachHandler(e.Element, context);
        return window;
    }

    /// <summary>
    /// Delivers a touch of the given number of taps to the tap recognizers of the view, or of its
    /// nearest ancestor that has any.
    /// </summary>
    public static void Tap(View view, int taps = 1)
    {
        for (Element? element = view; element != null; element = element.Parent)
        {
            if (element is View target && target.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                foreach (var recognizer in target.GestureRecognizers.OfType<TapGestureRecognizer>()
                             .Where(r => r.NumberOfTapsRequired == taps).ToList())
                {
                    SendTapped.Invoke(recognizer, [target, null]);
                }
                return;
            }
        }
    }

    private static void AttachHandler(Element element, IMauiContext context)
    {
        IElementHandler? handler = element switch
        {
            Window => new StandInElementHandler(),
            VisualElement => new StandInViewHandler(),
            _ => null
        };
        if (handler != null && element.Handler == null)
        {
            handler.SetMauiContext(context);
            element.Handler = handler;
        }
    }

    private sealed class CallingThreadDispatcher : IDispatcher, IDispatcherProvider
    {
        public bool IsDispatchRequired => false;

        public bool Dispatch(Action action)
        {
            action();
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => action());
            return true;
        }

        public IDispatcherTimer CreateTimer() => throw new NotSupportedException("No control asks for a timer.");

        public IDispatcher GetForCurrentThread() => this;
    }

    /// <summary>The window's services, with the animation clock that a platform adds to them.</summary>
    private sealed class WindowServices(IServiceProvider services) : IServiceProvider
    {
        private readonly IAnimationManager _animationManager = new AnimationManager(new Ticker());

        public object? GetService(Type serviceType) =>
            serviceType == typeof(IAnimationManager) ? _animationManager : services.GetService(serviceType);
    }

    private sealed class DevicePlatformApplication(IServiceProvider services) : IPlatformApplication
    {
        public IServiceProvider Services => services;

        public IApplication Application => services.GetRequiredService<IApplication>();
    }

    private sealed class StandInElementHandler() : ElementHandler<IElement, object>(ElementMapper)
    {
        protected override object CreatePlatformElement() => new();
    }

    private sealed class StandInViewHandler() : ViewHandler<IView, object>(ViewMapper)
    {
        protected override object CreatePlatformView() => new();
    }
}

public sealed class DeviceConnectivity : IConnectivity
{
    private NetworkAccess _networkAccess = NetworkAccess.Internet;

    public NetworkAccess NetworkAccess
    {
        get => _networkAccess;
        set
        {
            _networkAccess = value;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(value, ConnectionProfiles));
        }
    }

    public IEnumerable<ConnectionProfile> ConnectionProfiles => [];

    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
}
