using System.Reflection;
using Host;
using TELTATRO.Common.Logging;
using TELTATRO.MobileInfrastructure.Configuration;
using TELTATRO.MobileInfrastructure.Connectivity;
using TELTATRO.MobileInfrastructure.Core.DeviceSetup;
using TELTATRO.MobileInfrastructure.Navigation;

// The stand-in platform is process-wide, so the tests that start it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELTATRO.Mobile.Controls.Tests;

/// <summary>Starts an app on the stand-in platform with the given page, as a device would.</summary>
public static class TestHost
{
    public static Window Start(Fakes fakes, Func<Page> createPage)
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp(_ => new TestApp(createPage));
        builder.Services.AddSingleton<IAppNavigator>(fakes);
        builder.Services.AddSingleton<IDeviceRegistrationManager>(fakes);
        builder.Services.AddSingleton<IErrorLogger>(fakes);
        builder.Services.AddSingleton<IConfigurationService>(fakes);
        return DeviceHost.Start(builder.Build());
    }

    /// <summary>Creates the view once the app runs, and puts it in the window's page.</summary>
    public static T Show<T>(Func<T> createView, Fakes? fakes = null) where T : View
    {
        var window = Start(fakes ?? new Fakes(), () => new ContentPage());
        var view = createView();
        ((ContentPage)window.Page!).Content = view;
        return view;
    }

    /// <summary>Waits for what a control finishes later, such as the end of an animation.</summary>
    public static async Task Until(Func<bool> condition)
    {
        for (var waited = 0; !condition() && waited < 5000; waited += 20)
        {
            await Task.Delay(20);
        }
        Assert.True(condition());
    }

    public static T Find<T>(IVisualTreeElement root, Func<T, bool>? match = null) =>
        root.GetVisualTreeDescendants().OfType<T>().First(element => match?.Invoke(element) ?? true);

    /// <summary>A private field, such as a named element of a XAML view.</summary>
    public static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(owner)!;

    private sealed class TestApp : Application
    {
        private readonly Func<Page> _createPage;

        public TestApp(Func<Page> createPage)
        {
            _createPage = createPage;
            Resources.MergedDictionaries.Add(new Theme());
        }

        protected override Window CreateWindow(IActivationState? activationState) => new(_createPage());
    }
}

/// <summary>The app's services, recording what the controls ask of them.</summary>
public class Fakes : IAppNavigator, IDeviceRegistrationManager, IErrorLogger, IConfigurationService
{
    public List<string> Navigations { get; } = [];
    public Exception? NavigationFailure { get; set; }
    public LocalDeviceRegistration? Registration { get; set; } = new() { TenantCode = "ACME", DeviceCode = "DEV-1" };
    public Exception? RegistrationFailure { get; set; }
    public List<(string Message, string? TenantCode)> Log { get; } = [];
    public AppEnvironmentConfiguration? Cached { get; set; }
    public AppEnvironmentConfiguration? Default { get; set; }

    public Task NavigateTo(string pageName, object parameter)
    {
        Navigations.Add(pageName);
        return NavigationFailure == null ? Task.CompletedTask : Task.FromException(NavigationFailure);
    }

    public Task GoBack() => NavigateTo("back", null!);

    public Task<LocalDeviceRegistration> GetLocalDeviceRegistration() =>
        RegistrationFailure == null ? Task.FromResult(Registration!) : Task.FromException<LocalDeviceRegistration>(RegistrationFailure);

    public void AddToErrorLog(Exception exception, LogMetaData metaData) => Log.Add((exception.Message, metaData.TenantCode));

    public void AddWarningToErrorLog(string message, LogMetaData metaData) => Log.Add((message, metaData.TenantCode));

    public Task<AppEnvironmentConfiguration> GetCachedAppEnvironmentConfiguration() => Task.FromResult(Cached!);

    public AppEnvironmentConfiguration GetCachedAppEnvironmentConfigurationOrDefault() => Default!;
}

/// <summary>A network status monitor whose state the test changes.</summary>
public class FakeMonitor : INetworkStatusMonitor
{
    public bool IsOnline { get; private set; } = true;
    public NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;

    public bool HasListeners => ConnectivityChanged != null;

    public void Change(bool isOnline, NetworkAccess networkAccess)
    {
        IsOnline = isOnline;
        NetworkAccess = networkAccess;
        ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(networkAccess, []));
    }
}
