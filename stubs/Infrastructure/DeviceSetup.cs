// Stands in for the larger program's infrastructure assembly (TELTATRO.MobileInfrastructure
// .Core.DeviceSetup): only the members that the controls call.
namespace TELTATRO.MobileInfrastructure.Core.DeviceSetup;

public interface IDeviceRegistrationManager
{
    Task<LocalDeviceRegistration> GetLocalDeviceRegistration();
}

public class LocalDeviceRegistration
{
    public string? TenantCode { get; set; }

    public string? DeviceCode { get; set; }
}
