using Microsoft.Maui.Controls.Shapes;
using System.ComponentModel;
using System;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Input;

namespace TELTATRO.Mobile.Controls.Delighters;

public partial class PulsingButton : ContentView, INotifyPropertyChanged
{
    public bool IsPulsing
    {
        get => _isPulsing;
        set
        {
            _isPulsing = value;
            OnPropertyChanged(nameof(IsPulsing));
        }
    }

    public Style MainButtonStyle
    {
        get => (Style)GetValue(MainButtonStyleProperty);
        set => SetValue(MainButtonStyleProperty, value);
    }
    // Handle style updates
    private void UpdateMainButtonStyle(Style style)
    {
        // These guards cover calls made before InitializeComponent has assigned the named
        // elements.
        if (MainButton == null)
            return;

        MainButton.Style = style;
    }

    // Handle width updates
    private void UpdateButtonWidth(double width)
    {
        if (ButtonContainer != null)
        {
            ButtonContainer.WidthRequest = width;
        }
    }
    // Handle enabled state updates
    private void UpdateButtonEnabledState(bool isEnabled)
    {
        if (MainButton == null || DisabledOverlay == null) return;

        // Update both the button and our overlay
        MainButton.IsEnabled = isEnabled;
        // The overlay at 0.6 over the button at 0.5 gives the greyed look. When enabled, the
        // overlay is both hidden and made transparent.
        DisabledOverlay.IsVisible = !isEnabled;
        DisabledOverlay.Opacity = isEnabled ? 0 : 0.6;
        MainButton.Opacity = isEnabled ? 1 : 0.5;

        // Handle pulse timer based on enabled state
        if (isEnabled)
        {
            // Re-enabling restarts pulsing only when AutoPulse is on.
            if (AutoPulse)
                UpdatePulseTimer(true);
        }
        else
        {
            // Force stop any ongoing pulse animation
            _pulseTimer?.Stop();
            // Cancelling here ends a running sweep. IsPulsing is then cleared by
            // StartPulseAnimation.
            _animationCancellation?.Cancel();
            ResetPulseEffect();
        }
    }
    public double ButtonWidthRequest
    {
        get => (double)GetValue(ButtonWidthRequestProperty);
        set => SetValue(ButtonWidthRequestProperty, value);
    }

    public int PulseInterval
    {
        get => (int)GetValue(PulseIntervalProperty);
        set => SetValue(PulseIntervalProperty, value);
    }

    public double ShimmerOpacity
    {
        get => (double)GetValue(ShimmerOpacityProperty);
        set => SetValue(ShimmerOpacityProperty, value);
    }

    public double ShimmerWidthRatio
    {
        get => (double)GetValue(ShimmerWidthRatioProperty);
        set => SetValue(ShimmerWidthRatioProperty, value);
    }

    public int ShimmerDuration
    {
        get => (int)GetValue(ShimmerDurationProperty);
        set => SetValue(ShimmerDurationProperty, value);
    }

    // ButtonText uses a backing field for change notifications
    private string _buttonText = "Submit";
    public string ButtonText
    {
        get => _buttonText;
        set
        {
            // Change is raised only when the text actually differs.
            if (_buttonText != value)
            {
                _buttonText = value;
                OnPropertyChanged(nameof(ButtonText));
            }
        }
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public bool IsButtonEnabled
    {
        get => (bool)GetValue(IsButtonEnabledProperty);
        set => SetValue(IsButtonEnabledProperty, value);
    }

    public bool AutoPulse
    {
        get => (bool)GetValue(AutoPulseProperty);
        set => SetValue(AutoPulseProperty, value);
    }
    public Color GlowColor
    {
        get => (Color)GetValue(GlowColorProperty);
        set => SetValue(GlowColorProperty, value);
    }

    public PulsingButton()
    {
        InitializeComponent();
        UpdateGlowColor(GlowColor);
        ResetPulseEffect();

        Loaded += PulsingButton_Loaded;

        // Initialize timer with default values
        _animationCancellation = new CancellationTokenSource();
        // The starting interval is the 4000 ms constant. PulseInterval reaches the timer only
        // through its change callback.
        _pulseTimer = new System.Timers.Timer(PulseDurationInBetweenPulses);
        // System.Timers.Timer raises Elapsed on a thread-pool thread, so the tick is dispatched to
        // the main thread, where Pulse and the enabled state also change the sweep.
        _pulseTimer.Elapsed += (sender, args) => MainThread.BeginInvokeOnMainThread(StartPulseAnimation);
        _pulseTimer.AutoReset = true;

        // This must come after the timer is created, because UpdatePulseTimer returns early while
        // _pulseTimer is null. With the defaults, the timer starts here.
        UpdatePulseTimer(AutoPulse);
    }

    protected override void OnParentSet()
    {
        base.OnParentSet();
        // Pulsing runs only while the control is attached to a parent, and it stops on detach.
        if (Parent != null)
        {
            // Only start the timer if enabled and visible
            if (AutoPulse && IsButtonEnabled)
            {
                // Ensure the view is visible and has a valid parent
                if (_pulseTimer != null && !_pulseTimer.Enabled)
                {
                    _pulseTimer.Start();
                }
            }
        }
        else
        {
            _pulseTimer?.Stop();
        }
    }

    /// <summary>
    /// The host page calls this. Stopping before starting makes the next pulse count from the
    /// moment the page appears.
    /// </summary>
    public void OnAppearing()
    {
        // Ensure proper cleanup before starting new animations
        _pulseTimer?.Stop();
        ResetPulseEffect();

        // Restart timer if enabled
        if (AutoPulse && IsButtonEnabled && _pulseTimer != null && !_pulseTimer.Enabled)
        {
            _pulseTimer.Start();
        }
    }

    // Override OnHandlerChanged for platform-specific setup
    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();

        // Ensure UI is ready before starting animations
        if (Handler != null)
        {
            // If on iOS, set color directly from the beginning
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS the glow is first set to a fixed colour, not GlowColor. The Loaded
                // handler later reapplies GlowColor.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Force light blue color for iOS
                    var iOSGlowColor = Color.FromRgba(76, 195, 255, 1);
                    UpdateGlowColor(iOSGlowColor);

                    // Force a visibility reset to ensure animations work properly
                    ResetPulseEffect();

                    // Ensure button enabled state is applied
                    UpdateButtonEnabledState(IsButtonEnabled);
                });
            }
            else
            {
                // For other platforms, use the property value
                UpdateGlowColor(GlowColor);
                ResetPulseEffect();
                UpdateButtonEnabledState(IsButtonEnabled);
            }
        }
        else
        {
            // Stop pulsing when the handler is removed. A handler attached again restarts the
            // timer through UpdateButtonEnabledState.
            _pulseTimer?.Stop();

            Loaded -= PulsingButton_Loaded;
            _animationCancellation?.Cancel();
            _animationCancellation?.Dispose();
            _animationCancellation = null;
        }
    }

    private void PulsingButton_Loaded(object sender, EventArgs e)
    {
        // Once the control is fully loaded, apply the color again
        MainThread.BeginInvokeOnMainThread(() =>
        {
            UpdateGlowColor(GlowColor);
            ResetPulseEffect();
            UpdateButtonEnabledState(IsButtonEnabled);
        });
    }

    // Helper method to update the timer with current settings
    private void UpdatePulseTimer(bool autoPulse, int? interval = null)
    {
        if (_pulseTimer == null)
            return;

        // Apply new interval if provided
        if (interval.HasValue)
        {
            // Interval must be greater than zero, or the timer throws. Setting it on a running
            // timer restarts the count.
            _pulseTimer.Interval = interval.Value;
        }

        // Handle timer state based on settings
        if (autoPulse && IsButtonEnabled)
        {
            if (!_pulseTimer.Enabled)
            {
                _pulseTimer.Start();
            }
        }
        else if (!autoPulse || !IsButtonEnabled)
        {
            // Explicitly stop the timer
            _pulseTimer.Stop();
        }
    }

    private void UpdateGlowColor(Color color)
    {
        if (GlowBorder == null)
            return;

        // Force RGB format without alpha for iOS compatibility
        string hexColor = $"#{(int)(color.Red * 255):X2}{(int)(color.Green * 255):X2}{(int)(color.Blue * 255):X2}";
        // Each channel from 0 to 1 is scaled to 0..255 and truncated, and alpha is dropped. For
        // example, channels 1.0, 0.5 and 0 give "#FF7F00".
        GlowBorder.Stroke = Color.FromArgb(hexColor);
    }

    public void Pulse()
    {
        // This is a manual trigger. It does nothing when disabled or while a sweep is running.
        if (IsButtonEnabled)
            StartPulseAnimation();
    }

    private void StartPulseAnimation()
    {
        // Only one sweep runs at a time. A tick that arrives during a sweep is dropped, not
        // queued. A sweep lasts ShimmerDuration plus 300 ms: the slide, with the 300 ms fade-in
        // running alongside it, then a 300 ms fade-out. With the defaults, 1900 ms, ticks of the
        // 4000 ms interval normally fall between sweeps.
        if (IsPulsing || !IsButtonEnabled)
            return;

        IsPulsing = true;

        // Cancel any existing animations
        _animationCancellation?.Cancel();
        // The previous source is cancelled before it is replaced, so each sweep gets a fresh
        // token.
        _animationCancellation = new CancellationTokenSource();

        // Dispatch on UI thread for smoother animation
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // Every path resets IsPulsing, including errors. Otherwise a failed sweep would block
            // all later ticks.
            try
            {
                await AnimateShimmer(_animationCancellation.Token);
                IsPulsing = false;
            }
            catch (OperationCanceledException)
            {
                IsPulsing = false;
            }
            catch (Exception)
            {
                // Reset state in case of other errors
                IsPulsing = false;
            }
        });
    }

    // Reset button glow effect with better visibility management
    private void ResetPulseEffect()
    {
        if (GlowBorder == null)
            return;

        GlowBorder.Opacity = 0;
        GlowBorder.IsVisible = false;
    }

    // Shimmer effect that passes through the entire button
    private async Task AnimateShimmer(CancellationToken cancellationToken)
    {
        // Sizes come from the inner button, which is 20 less than the container because of its 10
        // margin on each side. With the default width of 200, the button is 180 wide. At the default
        // ShimmerWidthRatio of 0.4, the sweep is then 72 wide, starts at -180 and slides to +180.
        // Its 72 height is clipped to the button's 60 by the container.
        try
        {
            // Create a container to limit the shimmer to button bounds
            var shimmerContainer = new Grid
            {
                WidthRequest = MainButton.Width,
                HeightRequest = MainButton.Height,
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            shimmerContainer.TranslationX = 0;
            shimmerContainer.TranslationY = 0;

            // Create the actual shimmer element
            var shimmerOverlay = new Frame
            {
                BackgroundColor = Color.FromRgba(76, 195, 255, ShimmerOpacity),
                BorderColor = Colors.Transparent,
                CornerRadius = 4, // Slightly sharper corners for the shimmer
                IsVisible = true,
                Opacity = 0,
                WidthRequest = MainButton.Width * ShimmerWidthRatio, // This share of the button width
                HeightRequest = MainButton.Height * 1.2, // Slightly taller than the button for better visibility
                TranslationX = -MainButton.Width, // Start completely off-screen
                RotationY = 15, // Subtle angle for more dynamic effect
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            // Add the shimmer to the container
            shimmerContainer.Children.Add(shimmerOverlay);

            // Add the container on top of the button
            ButtonContainer.Children.Add(shimmerContainer);
            // Cancelling the token stops the sweep's animations.
            using var cancellation = cancellationToken.Register(() => shimmerOverlay.CancelAnimations());

            // Fade in quickly
            var fadeTask = shimmerOverlay.FadeTo(0.8, 300, Easing.SinIn);

            // Slide through the button
            var slideTask = shimmerOverlay.TranslateTo(
                MainButton.Width, 0, (uint)ShimmerDuration, Easing.SinInOut); // Start from left edge to beyond right edge

            // Wait for the animation to complete
            await Task.WhenAll(fadeTask, slideTask);

            // Fade out, unless the sweep was cancelled
            if (!cancellationToken.IsCancellationRequested)
                await shimmerOverlay.FadeTo(0, 300, Easing.SinOut);

            // Remove the container once animation is complete
            ButtonContainer.Children.Remove(shimmerContainer);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Animation errors are ignored
        }
    }

    private void OnButtonClicked(object sender, EventArgs e)
    {
        // Taps are ignored while disabled, even if the native button still raises Clicked.
        if (!IsButtonEnabled)
            return;

        // The command runs only when CanExecute returns true. Clicked fires either way.
        if (Command?.CanExecute(CommandParameter) == true)
            Command.Execute(CommandParameter);

        Clicked?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler Clicked;

    /// <summary>
    /// The PulseIntervalProperty default and the timer's starting interval, in milliseconds.
    /// </summary>
    private const int PulseDurationInBetweenPulses = 4000;

    // Backing fields for timer management
    private System.Timers.Timer _pulseTimer;
    private CancellationTokenSource _animationCancellation;
    private bool _isPulsing;

    public static readonly BindableProperty ButtonWidthRequestProperty = BindableProperty.Create(
        nameof(ButtonWidthRequest), typeof(double), typeof(PulsingButton), 200d, BindingMode.OneWay,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (bindable is PulsingButton button)
                button.UpdateButtonWidth((double)newValue);
        });

    public static readonly BindableProperty PulseIntervalProperty = BindableProperty.Create(
        nameof(PulseInterval), typeof(int), typeof(PulsingButton), PulseDurationInBetweenPulses, BindingMode.OneWay,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            // The current AutoPulse is passed so that start or stop is re-checked along with the
            // new interval.
            if (bindable is PulsingButton button)
                button.UpdatePulseTimer(button.AutoPulse, (int)newValue);
        });

    public static readonly BindableProperty ShimmerOpacityProperty = BindableProperty.Create(
        nameof(ShimmerOpacity), typeof(double), typeof(PulsingButton), 0.15, BindingMode.OneWay);

    public static readonly BindableProperty ShimmerWidthRatioProperty = BindableProperty.Create(
        nameof(ShimmerWidthRatio), typeof(double), typeof(PulsingButton), 0.4, BindingMode.OneWay);

    public static readonly BindableProperty ShimmerDurationProperty = BindableProperty.Create(
        nameof(ShimmerDuration), typeof(int), typeof(PulsingButton), 1600, BindingMode.OneWay);

    public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(
        nameof(ButtonText), typeof(string), typeof(PulsingButton), "Submit", BindingMode.OneWay,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            // A value set through this property is copied into _buttonText. The inner button's
            // text binding reads that field through OnPropertyChanged. Until it is set, the text
            // shown is "Submit".
            if (bindable is PulsingButton button)
                button.ButtonText = (string)newValue;
        });

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command), typeof(ICommand), typeof(PulsingButton), null, BindingMode.OneWay);

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
        nameof(CommandParameter), typeof(object), typeof(PulsingButton), null, BindingMode.OneWay);

    public static readonly BindableProperty IsButtonEnabledProperty = BindableProperty.Create(
        nameof(IsButtonEnabled), typeof(bool), typeof(PulsingButton), true, BindingMode.OneWay,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (bindable is PulsingButton button)
                button.UpdateButtonEnabledState((bool)newValue);
        });

    public static readonly BindableProperty AutoPulseProperty = BindableProperty.Create(
        nameof(AutoPulse), typeof(bool), typeof(PulsingButton), true, BindingMode.OneWay,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (bindable is PulsingButton button)
                button.UpdatePulseTimer((bool)newValue);
        });

    public static readonly BindableProperty GlowColorProperty = BindableProperty.Create(
        nameof(GlowColor), typeof(Color), typeof(PulsingButton), Color.FromRgba(76, 195, 255, 1), BindingMode.OneWay,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (bindable is PulsingButton button)
                button.UpdateGlowColor((Color)newValue);
        });

    public static readonly BindableProperty MainButtonStyleProperty = BindableProperty.Create(
        nameof(MainButtonStyle), typeof(Style), typeof(Button), null, BindingMode.OneWay,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            if (bindable is PulsingButton button)
                button.UpdateMainButtonStyle((Style)newValue);
        });
}
