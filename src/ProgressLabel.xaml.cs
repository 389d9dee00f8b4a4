namespace TELTATRO.Mobile.Controls;

/// <summary>
/// A custom progress label control that displays text with a progress bar background.
/// The progress bar fills from left to right based on the ProgressPercent value.
/// </summary>
public partial class ProgressLabel : ContentView
{
    /// <summary>
    /// The text content to display.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(ProgressLabel),
            string.Empty,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is ProgressLabel control)
                {
                    control.ApplyTextProperties();
                }
            });

    /// <summary>
    /// The font size of the text.
    /// </summary>
    public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create(
            nameof(FontSize),
            typeof(double),
            typeof(ProgressLabel),
            14d,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is ProgressLabel control)
                {
                    control.ApplyTextProperties();
                }
            });

    /// <summary>
    /// The font attributes (Bold, Italic, None).
    /// </summary>
    public static readonly BindableProperty FontAttributesProperty =
        BindableProperty.Create(
            nameof(FontAttributes),
            typeof(FontAttributes),
            typeof(ProgressLabel),
            default(FontAttributes),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is ProgressLabel control)
                {
                    control.ApplyTextProperties();
                }
            });

    /// <summary>
    /// The text color.
    /// </summary>
    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(
            nameof(TextPrimary),
            typeof(Color),
            typeof(ProgressLabel),
            Colors.Black,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is ProgressLabel control)
                {
                    control.ApplyTextProperties();
                }
            });

    /// <summary>
    /// The background color of the entire control.
    /// </summary>
    public static readonly new BindableProperty BackgroundColorProperty =
        BindableProperty.Create(
            nameof(BackgroundColor),
            typeof(Color),
            typeof(ProgressLabel),
            Colors.LightGray,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is ProgressLabel control)
                {
                    control.ApplyColorProperties();
                }
            });

    /// <summary>
    /// The color of the progress fill bar.
    /// </summary>
    public static readonly BindableProperty ProgressColorProperty =
        BindableProperty.Create(
            nameof(ProgressColor),
            typeof(Color),
            typeof(ProgressLabel),
            Colors.DodgerBlue,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is ProgressLabel control)
                {
                    control.ApplyColorProperties();
                }
            });

    /// <summary>
    /// The progress percentage (0.0 to 1.0).
    /// </summary>
    public static readonly BindableProperty ProgressPercentProperty =
        BindableProperty.Create(
            nameof(ProgressPercent),
            typeof(double),
            typeof(ProgressLabel),
            0d,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is ProgressLabel control)
                {
                    // A progress change only resizes the fill. Colours, text and corners are left
                    // untouched.
                    control.UpdateProgressWidth();
                }
            });

    /// <summary>
    /// The corner radius of the control.
    /// </summary>
    public static readonly BindableProperty CornerRadiusProperty =
        BindableProperty.Create(
            nameof(CornerRadius),
            typeof(float),
            typeof(ProgressLabel),
            4f,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is ProgressLabel control)
                {
                    control.ApplyCornerRadius();
                }
            });

    /// <summary>
    /// Gets or sets the text content.
    /// </summary>
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// Gets or sets the font size.
    /// </summary>
    public double FontSize
    {
        get => (double)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets the font attributes.
    /// </summary>
    public FontAttributes FontAttributes
    {
        get => (FontAttributes)GetValue(FontAttributesProperty);
        set => SetValue(FontAttributesProperty, value);
    }

    /// <summary>
    /// Gets or sets the text color.
    /// </summary>
    public Color TextPrimary
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    /// <summary>
    /// Gets or sets the background color.
    /// </summary>
    public new Color BackgroundColor
    {
        // This hides the inherited BackgroundColor, so the colour is painted on BackgroundBorder
        // rather than on the ContentView itself, and it defaults to light grey.
        get => (Color)GetValue(BackgroundColorProperty);
        set => SetValue(BackgroundColorProperty, value);
    }

    /// <summary>
    /// Gets or sets the progress fill color.
    /// </summary>
    public Color ProgressColor
    {
        get => (Color)GetValue(ProgressColorProperty);
        set => SetValue(ProgressColorProperty, value);
    }

    /// <summary>
    /// Gets or sets the progress percentage (0.0 to 1.0).
    /// </summary>
    public double ProgressPercent
    {
        get => (double)GetValue(ProgressPercentProperty);
        set => SetValue(ProgressPercentProperty, value);
    }

    /// <summary>
    /// Gets or sets the corner radius.
    /// </summary>
    public float CornerRadius
    {
        get => (float)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    public ProgressLabel()
    {
        InitializeComponent();
        
        // Apply initial values
        ApplyTextProperties();
        ApplyColorProperties();
        ApplyCornerRadius();
        // This has no effect until the control has a positive Width. The first real sizing happens
        // in OnSizeAllocated.
        UpdateProgressWidth();
    }

    /// <summary>
    /// Applies text-related properties to the label control.
    /// </summary>
    private void ApplyTextProperties()
    {
        // The named children exist only after InitializeComponent. Any call made before then is
        // skipped.
        if (TextLabel != null)
        {
            // All four text settings are reapplied whenever any one of them changes.
            TextLabel.Text = Text;
            TextLabel.FontSize = FontSize;
            TextLabel.FontAttributes = FontAttributes;
            TextLabel.TextColor = TextPrimary;
        }
    }

    /// <summary>
    /// Applies color properties to the border controls.
    /// </summary>
    private void ApplyColorProperties()
    {
        if (BackgroundBorder != null)
        {
            BackgroundBorder.BackgroundColor = BackgroundColor;
        }
        if (ProgressBorder != null)
        {
            ProgressBorder.BackgroundColor = ProgressColor;
        }
    }

    /// <summary>
    /// Applies corner radius to both border controls.
    /// </summary>
    private void ApplyCornerRadius()
    {
        if (BackgroundBorder != null)
        {
            // Both borders get the same radius, so the fill's rounded ends line up with the
            // background bar. The XAML value of 4 matches the property's default.
            BackgroundBorder.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
            {
                CornerRadius = new CornerRadius(CornerRadius)
            };
        }
        if (ProgressBorder != null)
        {
            ProgressBorder.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
            {
                CornerRadius = new CornerRadius(CornerRadius)
            };
        }
    }

    /// <summary>
    /// Updates the progress bar width based on current progress percentage.
    /// </summary>
    private void UpdateProgressWidth()
    {
        // Width is not positive until the first layout pass, so progress set before then is not
        // lost. OnSizeAllocated reapplies it once a real width is known.
        if (ProgressBorder != null && Width > 0)
        {
            // The fill width is the control's own width scaled by the clamped progress. For
            // example, a Width of 200 with ProgressPercent 0.35 gives 70, while 1.4 gives 200 and
            // -0.2 gives 0, so out-of-range values never overflow or invert the bar.
            var progressWidth = Width * Math.Clamp(ProgressPercent, 0, 1);
            // ProgressBorder is Start-aligned in the Grid, so this width grows from the left edge.
            // TextLabel is declared after it, so the text draws on top of the fill.
            ProgressBorder.WidthRequest = progressWidth;
        }
    }

    /// <summary>
    /// The fill uses an absolute WidthRequest rather than a proportional layout, so it must be
    /// recomputed whenever the control is resized, or it would keep the old pixel width.
    /// </summary>
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        if (width > 0)
        {
            UpdateProgressWidth();
        }
    }
}
