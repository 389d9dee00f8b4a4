/*
 * Checks that KeypadKey shows its text on its inner button, and that clicking the button runs its
 * command with its parameter.
 */
using static TELTATRO.Mobile.Controls.Tests.TestHost;

namespace TELTATRO.Mobile.Controls.Tests;

public class KeypadKeyTests
{
    [Fact]
    public void Key_ShowsItsTextOnTheButton()
    {
        var key = Show(() => new KeypadKey { Text = "7" });
        Assert.Equal("7", Find<Button>(key).Text);
    }

    [Fact]
    public void Click_RunsTheCommandWithTheParameter()
    {
        object? received = null;
        var key = Show(() => new KeypadKey { Command = new Command(parameter => received = parameter), CommandParameter = 7 });

        Find<Button>(key).SendClicked();

        // The parameter arrives unchanged as the boxed int 7.
        Assert.Equal(7, received);
    }
}
