/*
 * Drives a PulsingButton shown in a running test app and checks its behaviour through its private
 * parts. The inner button, disabled overlay, glow border, container grid and pulse timer are all
 * read by reflection. Clicks are sent straight to the inner button. Pulses are awaited until
 * IsPulsing falls. The timer's Enabled and Interval show whether auto-pulsing runs and how often.
 */
using TELTATRO.Mobile.Controls.Delighters;
using static TELTATRO.Mobile.Controls.Tests.TestHost;

namespace TELTATRO.Mobile.Controls.Tests;

public class PulsingButtonTests
{
    /// <summary>
    /// Reads the private pulse timer so a test can see whether auto-pulsing is running and at what
    /// interval.
    /// </summary>
    private static System.Timers.Timer Timer(PulsingButton button) => Field<System.Timers.Timer>(button, "_pulseTimer");

    [Fact]
    public void Click_RunsTheCommandOnlyWhenItCanExecute_AndRaisesClickedEitherWay()
    {
        // The command reads canExecute each time it is asked, so flipping the local between the
        // two clicks changes the outcome.
        var (runs, clicks, canExecute) = (0, 0, false);
        var button = Show(() => new PulsingButton { Command = new Command(() => runs++, () => canExecute) });
        button.Clicked += (sender, e) => clicks++;
        var inner = Field<Button>(button, "MainButton");

        inner.SendClicked();
        canExecute = true;
        inner.SendClicked();

        // The first click, made while canExecute is false, raises Clicked but skips the command;
        // the second does both, giving one run and two clicks.
        Assert.Equal((1, 2), (runs, clicks));
    }

    [Fact]
    public void Disabled_IgnoresClicks_GreysTheButton_AndStopsTheTimer()
    {
        var (runs, clicks) = (0, 0);
        var button = Show(() => new PulsingButton { Command = new Command(() => runs++) });
        button.Clicked += (sender, e) => clicks++;
        var inner = Field<Button>(button, "MainButton");
        var overlay = Field<Border>(button, "DisabledOverlay");

        // Disabling comes before the click, so the click must be ignored entirely, neither running
        // the command nor raising Clicked.
        button.IsButtonEnabled = false;
        inner.SendClicked();

        Assert.Equal((0, 0), (runs, clicks));
        // The disabled look shows the overlay at 0.6 opacity and dims the inner button to half.
        Assert.Equal((true, 0.6, 0.5), (overlay.IsVisible, overlay.Opacity, inner.Opacity));
        Assert.False(Timer(button).Enabled);
    }

    [Fact]
    public void ButtonTextAndGlowColor_ReachTheInnerViews()
    {
        var button = Show(() => new PulsingButton { ButtonText = "Go", GlowColor = new Color(1f, 0.5f, 0f, 0.3f) });

        Assert.Equal("Go", Field<Button>(button, "MainButton").Text);
        // The stroke is expected to be opaque, so the 0.3 alpha given in GlowColor does not carry
        // through to it.
        Assert.Equal(Color.FromArgb("#FF7F00"), ((SolidColorBrush)Field<Border>(button, "GlowBorder").Stroke!).Color);
    }

    [Fact]
    public async Task Pulse_RunsOneSweep_AndDoesNothingWhileDisabled()
    {
        var button = Show(() => new PulsingButton { AutoPulse = false });
        var container = Field<Grid>(button, "ButtonContainer");

        button.Pulse();
        Assert.True(button.IsPulsing);
        // A pulse adds a fourth child to the container and removes it once the sweep ends, leaving
        // three.
        Assert.Equal(4, container.Count);
        await Until(() => !button.IsPulsing);
        Assert.Equal(3, container.Count);

        button.IsButtonEnabled = false;
        // Once disabled, Pulse must not start a sweep at all.
        button.Pulse();
        Assert.False(button.IsPulsing);
    }

    [Fact]
    public async Task Pulse_SweepsWithTheShimmerSettings()
    {
        var button = Show(() => new PulsingButton { AutoPulse = false, ShimmerOpacity = 0.5, ShimmerWidthRatio = 0.25, ShimmerDuration = 4000 });
        // The inner button is laid out 200 wide before the pulse, so the shimmer is sized against
        // a known width.
        Field<Button>(button, "MainButton").Layout(new Rect(0, 0, 200, 60));

        button.Pulse();
        // The shimmer frame is the first child of the grid that the pulse adds at index 3 of the
        // container.
        var shimmer = (Frame)((Grid)Field<Grid>(button, "ButtonContainer")[3])[0];
        // ShimmerOpacity is expected to reach the frame's background alpha.
        Assert.Equal((0.5f, 45d), (shimmer.BackgroundColor.Alpha, shimmer.WidthRequest));
        // Past a 1200 ms slide, the 4000 ms one is still running.
        await Task.Delay(1800);
        Assert.True(button.IsPulsing);
        await Until(() => !button.IsPulsing);
    }

    [Fact]
    public void AutoPulseAndPulseInterval_StartStopAndRetimeTheTimer()
    {
        var button = Show(() => new PulsingButton());
        // With the default AutoPulse, the timer runs as soon as the button is shown.
        Assert.True(Timer(button).Enabled);

        button.PulseInterval = 1000;
        Assert.Equal(1000, Timer(button).Interval);
        button.AutoPulse = false;
        Assert.False(Timer(button).Enabled);
        button.AutoPulse = true;
        Assert.True(Timer(button).Enabled);
    }
}
