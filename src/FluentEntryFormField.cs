/*
 * Builds a labelled text-entry form field: a bold caption, a bordered FluentEntry and a red error
 * line stacked vertically, each themed separately for light and dark mode. The constructor builds
 * the whole visual tree once through CreateUI, and every child control binds back to this view's
 * own bindable properties, so callers set LabelText, Text, ErrorText and the rest on the field
 * rather than on the inner controls. Edits flow back into Text through a two-way binding. The
 * inner entry's Completed and TextChanged events are re-raised from the field.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TELTATRO.Mobile.Controls;

public class FluentEntryFormField : ContentView
{
    public static readonly BindableProperty LabelTextProperty =
        BindableProperty.Create(
            nameof(LabelText),
            typeof(string),
            typeof(FluentEntryFormField),
            string.Empty,
            BindingMode.OneWay);

    public static readonly BindableProperty PlaceholderTextProperty =
        BindableProperty.Create(
            nameof(PlaceholderText),
            typeof(string),
            typeof(FluentEntryFormField),
            string.Empty,
            BindingMode.OneWay);

    /// <summary>
    /// Declared TwoWay so a binding a page places on Text also carries user edits back to the
    /// page's source, alongside the inner entry's own two-way binding to this property.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(FluentEntryFormField),
            string.Empty,
            BindingMode.TwoWay);

    public static readonly BindableProperty ErrorTextProperty =
        BindableProperty.Create(
            nameof(ErrorText),
            typeof(string),
            typeof(FluentEntryFormField),
            string.Empty);

    /// <summary>
    /// The error line is shown only while this is true; setting ErrorText alone does not show it.
    /// </summary>
    public static readonly BindableProperty IsErrorVisibleProperty =
        BindableProperty.Create(
            nameof(IsErrorVisible),
            typeof(bool),
            typeof(FluentEntryFormField),
            false);

    /// <summary>
    /// The default -1 is passed unchanged through the binding to the inner entry's MaxLength.
    /// </summary>
    public static readonly BindableProperty MaxLengthProperty =
        BindableProperty.Create(
            nameof(MaxLength),
            typeof(int),
            typeof(FluentEntryFormField),
            -1,
            BindingMode.OneWay);

    public static readonly BindableProperty KeyboardProperty =
        BindableProperty.Create(
            nameof(Keyboard),
            typeof(Keyboard),
            typeof(FluentEntryFormField),
            Keyboard.Default,
            BindingMode.OneWay);

    public static readonly BindableProperty ReturnTypeProperty =
        BindableProperty.Create(
            nameof(ReturnType),
            typeof(ReturnType),
            typeof(FluentEntryFormField),
            ReturnType.Default,
            BindingMode.OneWay);

    /// <summary>
    /// Both are assigned in CreateUI during construction, so they are set for the life of the view;
    /// the null-conditional uses below only satisfy the nullable declaration.
    /// </summary>
    private FluentEntry? _entry;
    private Label? _errorLabel;

    public FluentEntryFormField()
    {
        CreateUI();
    }

    public string LabelText
    {
        get => (string)GetValue(LabelTextProperty);
        set => SetValue(LabelTextProperty, value);
    }

    public string PlaceholderText
    {
        get => (string)GetValue(PlaceholderTextProperty);
        set => SetValue(PlaceholderTextProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string ErrorText
    {
        get => (string)GetValue(ErrorTextProperty);
        set => SetValue(ErrorTextProperty, value);
    }

    public bool IsErrorVisible
    {
        get => (bool)GetValue(IsErrorVisibleProperty);
        set => SetValue(IsErrorVisibleProperty, value);
    }

    public int MaxLength
    {
        get => (int)GetValue(MaxLengthProperty);
        set => SetValue(MaxLengthProperty, value);
    }

    public Keyboard Keyboard
    {
        get => (Keyboard)GetValue(KeyboardProperty);
        set => SetValue(KeyboardProperty, value);
    }

    public ReturnType ReturnType
    {
        get => (ReturnType)GetValue(ReturnTypeProperty);
        set => SetValue(ReturnTypeProperty, value);
    }

    /// <summary>
    /// Raised with this field as sender, not the inner entry, so handlers never see the internal
    /// FluentEntry.
    /// </summary>
    public event EventHandler<EventArgs>? Completed;
    public event EventHandler<TextChangedEventArgs>? TextChanged;

    /// <summary>
    /// Each themed color takes its light value first and its dark value second from application
    /// resources. The as Color ?? fallback applies when there is no current Application or the
    /// resource is not a Color. For example, with no Application the caption is Gray in light mode
    /// and LightGray in dark mode.
    /// </summary>
    private void CreateUI()
    {
        // Label
        var label = new Label
        {
            FontSize = 14,
            FontAttributes = FontAttributes.Bold,
            Margin = new Thickness(0, 0, 0, 4)
        };
        label.SetAppThemeColor(Label.TextColorProperty,
            Application.Current?.Resources["Gray600"] as Color ?? Colors.Gray,
            Application.Current?.Resources["Gray300"] as Color ?? Colors.LightGray);
        // A typed binding with source: this reads the field's own LabelText instead of the
        // BindingContext, so the caption follows the field even when the page supplies a different
        // context.
        label.SetBinding(Label.TextProperty, static (FluentEntryFormField view) => view.LabelText, source: this);

        // Entry with border
        var border = new Border
        {
            StrokeThickness = 1,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 2 },
            HeightRequest = 48,
            Background = Colors.Transparent,
            Padding = 0
        };
        // The border stroke swaps the caption's grays: Gray300 in light mode and Gray600 in dark
        // mode.
        border.SetAppThemeColor(Border.StrokeProperty,
            Application.Current?.Resources["Gray300"] as Color ?? Colors.Gray,
            Application.Current?.Resources["Gray600"] as Color ?? Colors.DarkGray);

        _entry = new FluentEntry
        {
            FontSize = 16,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(10, 0),
            BackgroundColor = Colors.Transparent
        };
        _entry.SetAppThemeColor(Entry.PlaceholderColorProperty,
            Application.Current?.Resources["Gray500"] as Color ?? Colors.Gray,
            Application.Current?.Resources["Gray400"] as Color ?? Colors.LightGray);
        _entry.SetAppThemeColor(Entry.TextColorProperty,
            Application.Current?.Resources["Black"] as Color ?? Colors.Black,
            Application.Current?.Resources["White"] as Color ?? Colors.White);
        // Two-way, so typing in the entry writes into Text and setting Text replaces the entry's
        // content.
        _entry.SetBinding(Entry.TextProperty, static (FluentEntryFormField view) => view.Text, BindingMode.TwoWay,
            source: this);
        _entry.SetBinding(Entry.PlaceholderProperty, static (FluentEntryFormField view) => view.PlaceholderText, source: this);
        _entry.SetBinding(Entry.MaxLengthProperty, static (FluentEntryFormField view) => view.MaxLength, source: this);
        _entry.SetBinding(Entry.KeyboardProperty, static (FluentEntryFormField view) => view.Keyboard, source: this);
        _entry.SetBinding(Entry.ReturnTypeProperty, static (FluentEntryFormField view) => view.ReturnType, source: this);
        // Both handlers are attached here, before any user input, and are never detached; the
        // entry lives exactly as long as this view.
        _entry.Completed += OnEntryCompleted;
        _entry.TextChanged += OnEntryTextChanged;

        border.Content = _entry;

        // Error label
        _errorLabel = new Label
        {
            FontSize = 12,
            Margin = new Thickness(0, 4, 0, 0)
        };
        // Both theme arguments read the same Error resource, so the error color is identical in
        // light and dark mode.
        _errorLabel.SetAppThemeColor(Label.TextColorProperty,
            Application.Current?.Resources["Error"] as Color ?? Colors.Red,
            Application.Current?.Resources["Error"] as Color ?? Colors.Red);
        _errorLabel.SetBinding(Label.TextProperty, static (FluentEntryFormField view) => view.ErrorText, source: this);
        _errorLabel.SetBinding(IsVisibleProperty, static (FluentEntryFormField view) => view.IsErrorVisible, source: this);

        // Layout
        var stack = new StackLayout
        {
            Spacing = 4,
            Children = { label, border, _errorLabel }
        };

        Content = stack;
    }

    private void OnEntryCompleted(object? sender, EventArgs e)
    {
        Completed?.Invoke(this, e);
    }

    private void OnEntryTextChanged(object? sender, TextChangedEventArgs e)
    {
        TextChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Forwards focus to the inner entry, since the field's container cannot take text input
    /// itself.
    /// </summary>
    public void Focus()
    {
        _entry?.Focus();
    }

    public void Unfocus()
    {
        _entry?.Unfocus();
    }
}
