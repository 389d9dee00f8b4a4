// Stands in for the larger program's infrastructure assembly (TELTATRO.MobileInfrastructure
// .OfflineData.Cache): the controls only pass this contract on, so it has no members here.
namespace TELTATRO.MobileInfrastructure.OfflineData.Cache;

public interface IOfflineDataCache
{
}
