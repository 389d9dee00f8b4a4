/*
 * Checks that ErrorPanel is shown only while it has a message, and that its button clears the
 * message.
 */
using static TELTATRO.Mobile.Controls.Tests.TestHost;

namespace TELTATRO.Mobile.Controls.Tests;

public class ErrorPanelTests
{
    [Fact]
    public void Message_ShowsThePanelWithItsText_AndAnEmptyMessageHidesIt()
    {
        var panel = Show(() => new ErrorPanel());

        panel.ErrorMessage = "Sync failed";
        Assert.True(panel.IsVisible);
        // While shown the panel takes input; once hidden it is input-transparent, so touches pass
        // to what lies beneath.
        Assert.False(panel.InputTransparent);
        Find<Label>(panel, label => label.Text == "Sync failed");

        panel.ErrorMessage = "";
        Assert.False(panel.IsVisible);
        Assert.True(panel.InputTransparent);
    }

    [Fact]
    public void Dismiss_ClearsTheMessage_AndHidesThePanel()
    {
        var panel = Show(() => new ErrorPanel { ErrorMessage = "Sync failed" });

        // Clicking the panel's first Button empties the message, which in turn hides the panel.
        Find<Button>(panel).SendClicked();

        Assert.Equal("", panel.ErrorMessage);
        Assert.False(panel.IsVisible);
    }
}
