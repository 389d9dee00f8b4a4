/*
 * Implements a slide-in profile panel with three parts: five bindable properties that fill its
 * labels, Show and Hide methods that animate it, and taps that become events for the host page.
 * Each property's change callback casts the bindable object back to the popup and writes the new
 * value straight into a named label, so labels follow the properties only when a value changes.
 * Show and Hide move ProfilePanel horizontally and switch IsVisible around the animation. Back and
 * backdrop taps hide the panel before raising BackRequested, while the other taps raise their
 * event at once and leave the panel open.
 */
namespace TELTATRO.Mobile.Controls.Views.ViewsPartial;

public partial class ProfilePopup : ContentView
{
    public static readonly BindableProperty UserInitialsProperty =
        BindableProperty.Create(nameof(UserInitials), typeof(string), typeof(ProfilePopup), "OD", propertyChanged: OnUserInitialsChanged);

    public static readonly BindableProperty UserNameProperty =
        BindableProperty.Create(nameof(UserName), typeof(string), typeof(ProfilePopup), "Demo User", propertyChanged: OnUserNameChanged);

    public static readonly BindableProperty UserRoleProperty =
        BindableProperty.Create(nameof(UserRole), typeof(string), typeof(ProfilePopup), "Demo User", propertyChanged: OnUserRoleChanged);

    public static readonly BindableProperty VersionProperty =
        BindableProperty.Create(nameof(Version), typeof(string), typeof(ProfilePopup), "Ver. X", propertyChanged: OnVersionChanged);

    /// <summary>
    /// Defaults to true; its callback sets both the status text and its colour.
    /// </summary>
    public static readonly BindableProperty IsConnectedProperty =
      BindableProperty.Create(nameof(IsConnected), typeof(bool), typeof(ProfilePopup), true, propertyChanged: OnIsConnectedChanged);

    private static void OnUserInitialsChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    private static void OnUserNameChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null or non-string value fails this pattern, so the label keeps its previous text.
        if (bindable is ProfilePopup popup && newValue is string userName)
        {
            popup.UserNameLabel.Text = userName;
        }
    }

    private static void OnUserRoleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ProfilePopup popup && newValue is string userRole)
        {
            popup.UserRoleLabel.Text = userRole;
        }
    }

    private static void OnVersionChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ProfilePopup popup && newValue is string version)
        {
            popup.VersionLabel.Text = version;
        }
    }

    private static void OnIsConnectedChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ProfilePopup popup && newValue is bool connected)
        {
            popup.ConnectionStatusLabel.Text = connected ? "Connected" : "Disconnected";
            // Looks up the Success or Error entry in the application's resources and casts it to
            // Color, so that entry must exist there and hold a Color.
            popup.ConnectionStatusLabel.TextColor = (Color)Application.Current.Resources[connected ? "Success" : "Error"];
        }
    }

    public string UserInitials
    {
        get => (string)GetValue(UserInitialsProperty);
        set => SetValue(UserInitialsProperty, value);
    }

    public string UserName
    {
        get => (string)GetValue(UserNameProperty);
        set => SetValue(UserNameProperty, value);
    }

    public string UserRole
    {
        get => (string)GetValue(UserRoleProperty);
        set => SetValue(UserRoleProperty, value);
    }

    public string Version
    {
        get => (string)GetValue(VersionProperty);
        set => SetValue(VersionProperty, value);
    }

    public bool IsConnected
    {
        get => (bool)GetValue(IsConnectedProperty);
        set => SetValue(IsConnectedProperty, value);
    }


    public ProfilePopup()
    {
        InitializeComponent();
    }

    public event EventHandler? BackRequested;
    public event EventHandler? LogoutRequested;
    public event EventHandler? SettingsRequested;
    public event EventHandler? ChangeRegistrationRequested;

    /// <summary>
    /// Visibility is set first so that the slide to offset zero can be seen; after Hide, the panel
    /// starts 320 units to the right.
    /// </summary>
    public async Task Show()
    {
        this.IsVisible = true;
        await ProfilePanel.TranslateTo(0, 0, 250, Easing.CubicOut);
    }

    public async Task Hide()
    {
        // Slides 320 units to the right over 200 ms and only then hides the view, so the exit
        // animation stays visible.
        await ProfilePanel.TranslateTo(320, 0, 200, Easing.CubicIn);
        this.IsVisible = false;
    }

    public void UpdateDate(DateTime date)
    {
        // Produces the abbreviated day name, the abbreviated month followed by a literal period, a
        // two-digit day and a four-digit year, using the current culture.
        DateLabel.Text = date.ToString("ddd, MMM. dd yyyy");
    }

    private async void OnBackdropTapped(object sender, TappedEventArgs e)
    {
        // Waits for the hide animation to finish before notifying subscribers.
        await Hide();
        BackRequested?.Invoke(this, EventArgs.Empty);
    }

    private async void OnBackTapped(object sender, TappedEventArgs e)
    {
        await Hide();
        BackRequested?.Invoke(this, EventArgs.Empty);
    }

    private void OnLogoutTapped(object sender, TappedEventArgs e)
    {
        // Unlike the back taps, this does not hide the panel, so closing it is left to
        // subscribers.
        LogoutRequested?.Invoke(this, EventArgs.Empty);
    }

    private void OnSettingsTapped(object sender, TappedEventArgs e)
    {
        SettingsRequested?.Invoke(this, EventArgs.Empty);
    }

    private void OnChangeRegistrationTapped(object? sender, EventArgs e)
    {
        ChangeRegistrationRequested?.Invoke(this, EventArgs.Empty);
    }
}
