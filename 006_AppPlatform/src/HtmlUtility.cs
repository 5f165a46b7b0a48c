using System.Net;

namespace App.Platform
{
    /// <summary>
    /// Helpers for text that arrives as HTML.
    /// </summary>
    public static class HtmlUtility
    {
        /// <summary>
        /// Turns entities such as &amp;amp; and &amp;#39; into the characters they stand for.
        /// </summary>
        public static string ExpandHtmlEntities(string html)
        {
            return WebUtility.HtmlDecode(html);
        }
    }
}
