/*
 * Shows the device's tenant and device codes with a Change Registration link, and sizes the whole
 * layout from one SizeMultiplier. The constructor looks up services from the running app's
 * provider. It builds a view model and sets it as the binding context only when
 * IDeviceRegistrationManager resolves, so without it the view renders but shows no codes. When the
 * view loads, the view model reads the registration first and the sizes are applied after that. A
 * tap raises ChangeRegistrationRequested, logs a warning if neither a handler nor a page name is
 * set, and then asks the view model to navigate.
 */
using System.Diagnostics.CodeAnalysis;
using TELTATRO.Common.Logging;
using TELTATRO.MobileInfrastructure.Core.DeviceSetup;
using TELTATRO.MobileInfrastructure.Navigation;
using TELTATRO.MobileInfrastructure.OfflineData.Cache;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui;

namespace TELTATRO.Mobile.Controls.Views.ViewsPartial;

public partial class RegistrationInfoView : ContentView
{
	private readonly RegistrationInfoViewModel? _viewModel;
	private readonly IErrorLogger? _errorLogger;

	/// <summary>
	/// A change runs OnSizeMultiplierChanged and resizes the view straight away, even before it has
	/// loaded.
	/// </summary>
	public static readonly BindableProperty SizeMultiplierProperty =
		BindableProperty.Create(
			nameof(SizeMultiplier),
			typeof(double),
			typeof(RegistrationInfoView),
			defaultValue: 1.0,
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: OnSizeMultiplierChanged);

	/// <summary>
	/// The view model reads this through a lambda each time it navigates, so a value set after
	/// construction is still used.
	/// </summary>
	public static readonly BindableProperty ChangeRegistrationPageNameProperty =
		BindableProperty.Create(
			nameof(ChangeRegistrationPageName),
			typeof(string),
			typeof(RegistrationInfoView),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.OneWay);

	/// <summary>
	/// These are the sizes at multiplier 1.0, and ApplySizeMultiplier scales each one.
	/// </summary>
	private const double BaseFontSize = 12;
	private const double BaseHeight = 30;
	private const double BasePaddingH = 20;
	private const double BasePaddingV = 2.5;
	private const double BaseSpacing = 8;
	private const double BaseDividerHeight = 13;
	private const double BaseCornerRadius = 6;
	private const double BaseChangeRegFontSize = 14;
	private const double BaseRootSpacing = 10;

	public double SizeMultiplier
	{
		get => (double)GetValue(SizeMultiplierProperty);
		set => SetValue(SizeMultiplierProperty, value);
	}

	public string ChangeRegistrationPageName
	{
		get => (string)GetValue(ChangeRegistrationPageNameProperty);
		set => SetValue(ChangeRegistrationPageNameProperty, value);
	}

	/// <summary>
	/// Optional escape hatch: fires when Change Registration is tapped, in case the host
	/// app doesn't fit the route/handler-by-name shape.
	/// </summary>
	public event EventHandler? ChangeRegistrationRequested;

	public RegistrationInfoView()
	{
		InitializeComponent();

		// Each lookup may give null, either when the app has no service provider or when a service
		// is not registered.
		var services = IPlatformApplication.Current?.Services;

		var deviceRegistrationManager = services?.GetService<IDeviceRegistrationManager>();
		_errorLogger = services?.GetService<IErrorLogger>();

		if (deviceRegistrationManager is not null)
		{
			var offlineCache = services?.GetService<IOfflineDataCache>();
			var navigator = services?.GetService<IAppNavigator>();

			// The page name is passed as a lambda, not a value, so bindings applied after the
			// constructor still reach navigation.
			_viewModel = new RegistrationInfoViewModel(
				deviceRegistrationManager,
				offlineCache,
				navigator,
				_errorLogger,
				() => ChangeRegistrationPageName);

			BindingContext = _viewModel;
		}

		Loaded += OnLoaded;
	}

	private static void OnSizeMultiplierChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is RegistrationInfoView control && newValue is double multiplier)
		{
			control.ApplySizeMultiplier(multiplier);
		}
	}

	private void ApplySizeMultiplier(double multiplier)
	{
		// container
		ContainerBorder.HeightRequest = BaseHeight * multiplier;
		ContainerBorder.Padding = new Thickness(BasePaddingH * multiplier, BasePaddingV * multiplier);

		// Scale corner radius with multiplier
		var radiusMultiplier = 1.0 + ((multiplier - 1.0) * 4.0);
		BorderShape.CornerRadius = (float)(BaseCornerRadius * radiusMultiplier);

		ContentStack.Spacing = BaseSpacing * multiplier;
		RootStack.Spacing = BaseRootSpacing * multiplier;

		// text
		TenantCodeLabel.FontSize = BaseFontSize * multiplier;
		DeviceCodeLabel.FontSize = BaseFontSize * multiplier;

		// Change Registration link: scale relative to overall size, less aggressively
		ChangeRegistrationLabel.FontSize = BaseChangeRegFontSize * (1.0 + ((multiplier - 1.0) / 3.0));

		// divider - scales with overall size
		Divider.HeightRequest = BaseDividerHeight * multiplier;
	}

	private async void OnChangeRegistrationTapped(object sender, TappedEventArgs e)
	{
		// The check is taken before the event is raised, so it records whether any subscriber
		// existed at the time of the tap.
		var hadHandlers = ChangeRegistrationRequested is not null;
		ChangeRegistrationRequested?.Invoke(this, EventArgs.Empty);

		// Warn only when nothing else claimed the tap either: a host driving this
		// through ChangeRegistrationRequested is behaving as the view intends.
		if (!hadHandlers && string.IsNullOrEmpty(ChangeRegistrationPageName))
		{
			_errorLogger?.AddWarningToErrorLog(
				$"Change Registration was tapped but the host app wired up neither route nor " +
				$"handler, so nothing happens. Set {nameof(RegistrationInfoView)}." +
				$"{nameof(ChangeRegistrationPageName)}, or subscribe to " +
				$"{nameof(ChangeRegistrationRequested)}.",
				LogMetaData.None);
		}

		// This step runs even when a handler took the tap; with no page name set, the view model
		// returns without navigating.
		if (_viewModel is not null)
		{
			await _viewModel.GoToChangeRegistration();
		}
	}

	private async void OnLoaded(object sender, EventArgs e)
	{
		if (_viewModel is not null)
		{
			await _viewModel.Load();
		}

		// This also covers a multiplier left at its default of 1.0, which never triggers the
		// property-changed callback.
		ApplySizeMultiplier(SizeMultiplier);
	}

	/// <summary>Re-read the registration record. Useful after a cached value changes under us.</summary>
	public Task Refresh() => _viewModel?.Refresh() ?? Task.CompletedTask;
}
