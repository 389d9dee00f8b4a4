/*
 * Checks that ProgressLabel's settings reach its text label and both its background and fill
 * borders. It also checks that the fill width is the label's width times the progress, clamped to
 * the range 0 to 1.
 */
using Microsoft.Maui.Controls.Shapes;
using static TELTATRO.Mobile.Controls.Tests.TestHost;

namespace TELTATRO.Mobile.Controls.Tests;

public class ProgressLabelTests
{
    [Fact]
    public void Settings_ReachTheLabelAndBothBorders()
    {
        var progress = Show(() => new ProgressLabel
        {
            Text = "Upload", FontSize = 18, FontAttributes = FontAttributes.Bold, TextPrimary = Colors.Navy,
            BackgroundColor = Colors.Gray, ProgressColor = Colors.Green, CornerRadius = 8
        });

        var label = Field<Label>(progress, "TextLabel");
        var background = Field<Border>(progress, "BackgroundBorder");
        var fill = Field<Border>(progress, "ProgressBorder");
        Assert.Equal(("Upload", 18d, FontAttributes.Bold, Colors.Navy), (label.Text, label.FontSize, label.FontAttributes, label.TextColor));
        Assert.Equal(Colors.Gray, background.BackgroundColor);
        Assert.Equal(Colors.Green, fill.BackgroundColor);
        // Both borders take the corner radius through a RoundRectangle stroke shape.
        Assert.Equal(new CornerRadius(8), ((RoundRectangle)background.StrokeShape!).CornerRadius);
        Assert.Equal(new CornerRadius(8), ((RoundRectangle)fill.StrokeShape!).CornerRadius);
    }

    [Fact]
    public void Fill_IsTheWidthTimesTheClampedProgress_AndFollowsANewWidth()
    {
        var progress = Show(() => new ProgressLabel());
        var fill = Field<Border>(progress, "ProgressBorder");
        progress.Layout(new Rect(0, 0, 200, 20));

        progress.ProgressPercent = 0.35;
        // 200 × 0.35 = 70, compared to six decimal places because the product is floating point.
        Assert.Equal(70, fill.WidthRequest, 6);
        progress.ProgressPercent = 1.4;
        // 1.4 clamps to 1, giving the full 200; -0.2 clamps to 0, giving 0.
        Assert.Equal(200, fill.WidthRequest);
        progress.ProgressPercent = -0.2;
        Assert.Equal(0, fill.WidthRequest);

        progress.ProgressPercent = 0.5;
        progress.Layout(new Rect(0, 0, 100, 20));
        // Laying out again at width 100 recomputes the fill from the current 0.5, giving 50.
        Assert.Equal(50, fill.WidthRequest);
    }
}
