using Microsoft.Maui.Graphics;

namespace TELTATRO.Mobile.Controls
{
    /// <summary>
    /// An Entry that has a transparent background and allows for the border to determine the background color.
    /// </summary>
    public class FluentEntry : Entry
    {
        public FluentEntry()
        {
            // Transparent so the enclosing border supplies the background colour.
            BackgroundColor = Colors.Transparent;
        }
    }
}
