// Stands in for the larger program's infrastructure assembly (TELTATRO.MobileInfrastructure
// .Configuration): only the members that the controls call.
namespace TELTATRO.MobileInfrastructure.Configuration;

public interface IConfigurationService
{
    Task<AppEnvironmentConfiguration> GetCachedAppEnvironmentConfiguration();

    AppEnvironmentConfiguration GetCachedAppEnvironmentConfigurationOrDefault();
}

public class AppEnvironmentConfiguration
{
    public BrandConfiguration? BrandConfiguration { get; set; }
}

public class BrandConfiguration
{
    public string? LogoURL { get; set; }
}
