/*
 * Holds a keypad key's caption, command and command parameter as one-way bindable properties on a
 * content view whose layout InitializeComponent loads from its XAML markup. Each property has a
 * CLR wrapper that stores its value through GetValue and SetValue, so the values can be set or
 * bound from outside.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace TELTATRO.Mobile.Controls;

public partial class KeypadKey : ContentView
{
    /// <summary>
    /// Defaults to null rather than an empty string, which is why the Text wrapper is typed
    /// string?.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(KeypadKey),
            null,
            BindingMode.OneWay);

    /// <summary>
    /// Command and CommandParameter are bound to the key's button, which executes the command when
    /// the key is clicked.
    /// </summary>
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(
            nameof(Command),
            typeof(ICommand),
            typeof(KeypadKey),
            null,
            BindingMode.OneWay);

    /// <summary>
    /// Typed object so any value, for example a digit string, can be handed to the command when it
    /// executes.
    /// </summary>
    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(
            nameof(CommandParameter),
            typeof(object),
            typeof(KeypadKey),
            null,
            BindingMode.OneWay);

    public KeypadKey()
    {
        InitializeComponent();
    }

    public string? Text
    {
        get => (string?)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }
}
