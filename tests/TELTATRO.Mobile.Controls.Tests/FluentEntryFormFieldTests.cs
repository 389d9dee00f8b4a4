/*
 * Checks FluentEntryFormField in four ways. Its settings must reach the inner FluentEntry and
 * labels, and typed text must come out through its bindable Text property. The entry's events must
 * be raised again as the field's own, and the error label must show only on request.
 */
using static TELTATRO.Mobile.Controls.Tests.TestHost;

namespace TELTATRO.Mobile.Controls.Tests;

public class FluentEntryFormFieldTests
{
    [Fact]
    public void Settings_ReachTheInnerControls()
    {
        var field = Show(() => new FluentEntryFormField
        {
            LabelText = "Name", PlaceholderText = "Your name", MaxLength = 20,
            Keyboard = Keyboard.Numeric, ReturnType = ReturnType.Done, ErrorText = "Required"
        });

        var entry = Find<FluentEntry>(field);
        // The field's labels, in tree order, are the label text followed by the error text.
        Assert.Equal(["Name", "Required"], field.GetVisualTreeDescendants().OfType<Label>().Select(label => label.Text));
        Assert.Equal("Your name", entry.Placeholder);
        Assert.Equal(20, entry.MaxLength);
        Assert.Equal(Keyboard.Numeric, entry.Keyboard);
        Assert.Equal(ReturnType.Done, entry.ReturnType);
        // The inner entry's own background is expected to be transparent.
        Assert.Equal(Colors.Transparent, entry.BackgroundColor);
    }

    [Fact]
    public void TypedText_ReachesTextAndAnOuterBinding()
    {
        var form = new Form();
        var field = Show(() => new FluentEntryFormField { BindingContext = form });
        // SetBinding gives no mode, so form.Name is updated only if TextProperty binds two-way by
        // default.
        field.SetBinding(FluentEntryFormField.TextProperty, nameof(Form.Name));

        Find<FluentEntry>(field).Text = "Alex";

        Assert.Equal("Alex", field.Text);
        Assert.Equal("Alex", form.Name);
    }

    [Fact]
    public void EntryEvents_AreRaisedAgainWithTheFieldAsSender()
    {
        var field = Show(() => new FluentEntryFormField());
        var senders = new List<object?>();
        field.Completed += (sender, e) => senders.Add(sender);
        field.TextChanged += (sender, e) => senders.Add(sender);
        var entry = Find<FluentEntry>(field);

        entry.Text = "A";
        entry.SendCompleted();

        // Both events arrive with the field, not the inner entry, as sender, in the order the
        // entry raised them.
        Assert.Equal([field, field], senders);
    }

    [Fact]
    public void ErrorLabel_ShowsOnlyWhileIsErrorVisible()
    {
        var field = Show(() => new FluentEntryFormField { ErrorText = "Required" });
        var errorLabel = Find<Label>(field, label => label.Text == "Required");
        // Setting ErrorText alone does not show the label.
        Assert.False(errorLabel.IsVisible);

        field.IsErrorVisible = true;
        Assert.True(errorLabel.IsVisible);
        field.IsErrorVisible = false;
        Assert.False(errorLabel.IsVisible);
    }

    private sealed class Form
    {
        public string Name { get; set; } = "";
    }
}
