using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Label whose Text is HTML.
    /// </summary>
    public class HtmlLabel : Label
    {
        public HtmlLabel()
        {
            TextType = TextType.Html;
        }
    }
}
