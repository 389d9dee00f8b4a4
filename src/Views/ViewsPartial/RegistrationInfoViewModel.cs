/*
 * Holds the tenant and device codes read from the device registration manager and raises
 * PropertyChanged so bound labels update. Only the registration manager is required, and the other
 * dependencies may be null. Load, and Refresh through it, reread the record each time and mark the
 * model as loaded. GoToChangeRegistration gets the page name from a callback and navigates through
 * the optional navigator, logging problems instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TELTATRO.Common.Logging;
using TELTATRO.MobileInfrastructure.Core.DeviceSetup;
using TELTATRO.MobileInfrastructure.Navigation;
using TELTATRO.MobileInfrastructure.OfflineData.Cache;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

namespace TELTATRO.Mobile.Controls.Views.ViewsPartial;

public class RegistrationInfoViewModel : INotifyPropertyChanged
{
    private readonly IDeviceRegistrationManager _deviceRegistrationManager;
    private readonly IOfflineDataCache _offlineDataCache;
    private readonly IAppNavigator _appNavigator;
    private readonly IErrorLogger _errorLogger;
    /// <summary>
    /// This callback is invoked on every navigation, so it returns the host's page name as it is at
    /// that moment.
    /// </summary>
    private readonly Func<string> _changeRegistrationPageNameProvider;

    public RegistrationInfoViewModel(
        IDeviceRegistrationManager deviceRegistrationManager,
        IOfflineDataCache offlineDataCache = null,
        IAppNavigator appNavigator = null,
        IErrorLogger errorLogger = null,
        Func<string> changeRegistrationPageNameProvider = null)
    {
        _deviceRegistrationManager = deviceRegistrationManager;
        _offlineDataCache = offlineDataCache;
        _appNavigator = appNavigator;
        _errorLogger = errorLogger;
        _changeRegistrationPageNameProvider = changeRegistrationPageNameProvider;
    }

    private string _tenantCode = string.Empty;
    public string TenantCode
    {
        get => _tenantCode;
        private set => SetProperty(ref _tenantCode, value);
    }

    private string _deviceCode = string.Empty;
    public string DeviceCode
    {
        get => _deviceCode;
        private set => SetProperty(ref _deviceCode, value);
    }

    private bool _isLoaded;
    public bool IsLoaded
    {
        get => _isLoaded;
        private set => SetProperty(ref _isLoaded, value);
    }

    public async System.Threading.Tasks.Task Load()
    {
        LocalDeviceRegistration registration = await _deviceRegistrationManager.GetLocalDeviceRegistration();

        // A missing record clears both codes, so values from an earlier load do not remain on
        // screen.
        if (registration != null)
        {
            TenantCode = registration.TenantCode ?? string.Empty;
            DeviceCode = registration.DeviceCode ?? string.Empty;
        }
        else
        {
            TenantCode = string.Empty;
            DeviceCode = string.Empty;
        }

        // This is set only after a successful read and is never reset. If
        // GetLocalDeviceRegistration throws, the exception reaches the caller and IsLoaded keeps
        // its old value.
        IsLoaded = true;
    }

    public System.Threading.Tasks.Task Refresh() => Load();

    public async System.Threading.Tasks.Task GoToChangeRegistration()
    {
        try
        {
            string pageName = _changeRegistrationPageNameProvider?.Invoke();
            // A missing callback or an empty name returns silently here, because the view itself
            // logs that case.
            if (string.IsNullOrEmpty(pageName))
                return;

            if (_appNavigator == null)
            {
                _errorLogger?.AddWarningToErrorLog(
                    $"RegistrationInfoView cannot navigate to {pageName} because IAppNavigator is not registered in the host app's container.",
                    LogMetaData.None);
                return;
            }

            await _appNavigator.NavigateTo(pageName, null);
        }
        catch (Exception exc)
        {
            // Every exception from the callback or from navigation ends here, so the view's async
            // void tap handler never gets an exception from this call.
            _errorLogger?.AddToErrorLog(exc, LogMetaData.None);
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
	{
		// Equal values raise no event: setting the same TenantCode twice notifies bindings only
		// once.
		if (EqualityComparer<T>.Default.Equals(field, value)) return false;

		field = value;
		OnPropertyChanged(propertyName);
		return true;
	}
}
