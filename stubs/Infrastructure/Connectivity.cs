// Stands in for the larger program's infrastructure assembly (TELTATRO.MobileInfrastructure
// .Connectivity): only the members that the controls call.
using Microsoft.Maui.Networking;

namespace TELTATRO.MobileInfrastructure.Connectivity;

public interface INetworkStatusMonitor
{
    bool IsOnline { get; }

    NetworkAccess NetworkAccess { get; }

    event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
}
