using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TELTATRO.Mobile.Controls
{
	public partial class ErrorPanel : ContentView, INotifyPropertyChanged
	{
		public static readonly BindableProperty ErrorMessageProperty =
			BindableProperty.Create(nameof(ErrorMessage), typeof(string), typeof(ErrorPanel), string.Empty, BindingMode.OneWay, propertyChanged: OnErrorMessageChanged);

		public string ErrorMessage
		{
			get => (string)GetValue(ErrorMessageProperty);
			set => SetValue(ErrorMessageProperty, value);
		}

		/// <summary>
		/// The default message is empty, and the change callback runs only when the value changes,
		/// so the hidden state must be set here.
		/// </summary>
		public ErrorPanel()
		{
			InitializeComponent();
			// Initial visibility is controlled by ErrorMessage being empty
			IsVisible = false;
			InputTransparent = true; // Prevent interaction when not visible
		}

		private static void OnErrorMessageChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var panel = (ErrorPanel)bindable;
			// Null and empty both count as no error, but a whitespace-only message still shows the
			// panel.
			bool isVisible = !string.IsNullOrEmpty((string)newValue);

			panel.IsVisible = isVisible;
			// Only intercept touches when visible, otherwise allow touch-through
			panel.InputTransparent = !isVisible;
		}

		private void OnDismissErrorClicked(object sender, EventArgs e)
		{
			// Clear the error message and hide the panel
			ErrorMessage = string.Empty;
			IsVisible = false;
		}
	}
}
