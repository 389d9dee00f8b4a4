/*
 * Sets up the example's dependency container and application. It registers a navigator and a
 * logger that print to the console, a fixed device registration, a configuration holding an empty
 * brand, and a network monitor the program can switch by hand. App merges the control theme into
 * its resources. When a window is requested, App resolves HomePage from the activation context's
 * services, so the page receives these registrations through its constructor.
 */
using TELTATRO.Common.Logging;
using TELTATRO.MobileInfrastructure.Configuration;
using TELTATRO.MobileInfrastructure.Connectivity;
using TELTATRO.MobileInfrastructure.Core.DeviceSetup;
using TELTATRO.MobileInfrastructure.Navigation;

namespace Example;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        builder.Services.AddSingleton<IAppNavigator, PrintingNavigator>();
        builder.Services.AddSingleton<IDeviceRegistrationManager, StoredRegistration>();
        builder.Services.AddSingleton<IErrorLogger, PrintingLogger>();
        builder.Services.AddSingleton<IConfigurationService, DefaultConfiguration>();
        builder.Services.AddSingleton<NetworkMonitor>();
        // The interface is mapped to the already registered NetworkMonitor singleton. Program can
        // therefore fetch the concrete type to call Change while the page listens through
        // INetworkStatusMonitor; a separate AddSingleton<INetworkStatusMonitor, NetworkMonitor>
        // would create a second, unconnected instance.
        builder.Services.AddSingleton<INetworkStatusMonitor>(services => services.GetRequiredService<NetworkMonitor>());
        // Transient, so each resolve builds a new page; CreateWindow resolves it once per window.
        builder.Services.AddTransient<HomePage>();
        return builder.Build();
    }
}

public class App : Application
{
    public App()
    {
        // Merged in the constructor, before any window or page is built, so controls that look up
        // theme resources such as "Error" and "Success" find them.
        Resources.MergedDictionaries.Add(new TELTATRO.Mobile.Controls.Theme());
    }

    protected override Window CreateWindow(IActivationState? activationState) =>
        new Window(activationState!.Context.Services.GetRequiredService<HomePage>());
}

public class PrintingNavigator : IAppNavigator
{
    public Task NavigateTo(string pageName, object parameter)
    {
        Console.WriteLine($"  navigator: NavigateTo {pageName}");
        return Task.CompletedTask;
    }

    public Task GoBack()
    {
        Console.WriteLine("  navigator: GoBack");
        return Task.CompletedTask;
    }
}

public class StoredRegistration : IDeviceRegistrationManager
{
    public Task<LocalDeviceRegistration> GetLocalDeviceRegistration() =>
        Task.FromResult(new LocalDeviceRegistration { TenantCode = "ACME", DeviceCode = "DEV-042" });
}

public class PrintingLogger : IErrorLogger
{
    public void AddToErrorLog(Exception exception, LogMetaData metaData) =>
        Console.WriteLine($"  log [{metaData.TenantCode}]: {exception.Message}");

    public void AddWarningToErrorLog(string message, LogMetaData metaData) =>
        Console.WriteLine($"  warning [{metaData.TenantCode}]: {message}");
}

public class DefaultConfiguration : IConfigurationService
{
    /// <summary>
    /// A single instance is shared by both getters, so cached and default lookups return the same
    /// object, whose LogoURL is null.
    /// </summary>
    private readonly AppEnvironmentConfiguration _configuration = new() { BrandConfiguration = new BrandConfiguration() };

    public Task<AppEnvironmentConfiguration> GetCachedAppEnvironmentConfiguration() => Task.FromResult(_configuration);

    public AppEnvironmentConfiguration GetCachedAppEnvironmentConfigurationOrDefault() => _configuration;
}

/// <summary>The app's own view of its server connection, which the program changes.</summary>
public class NetworkMonitor : INetworkStatusMonitor
{
    /// <summary>
    /// Starts online with internet access, which is also the default of DeviceConnectivity.
    /// </summary>
    public bool IsOnline { get; private set; } = true;

    public NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;

    public void Change(bool isOnline, NetworkAccess networkAccess)
    {
        IsOnline = isOnline;
        NetworkAccess = networkAccess;
        // State is set before the event is raised, so handlers that read IsOnline see the new
        // value; the event args carry an empty profile list.
        ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(networkAccess, []));
    }
}
