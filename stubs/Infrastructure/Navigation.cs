// Stands in for the larger program's infrastructure assembly (TELTATRO.MobileInfrastructure
// .Navigation): only the members that the controls call.
namespace TELTATRO.MobileInfrastructure.Navigation;

public interface IAppNavigator
{
    Task NavigateTo(string pageName, object parameter);

    Task GoBack();
}
