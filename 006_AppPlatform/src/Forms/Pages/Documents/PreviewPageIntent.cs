using System;
using System.Threading.Tasks;

namespace App.Platform.Forms.Pages.Documents
{
    /// <summary>
    /// The document a PreviewPage shows, with optional star and opened-state hooks.
    /// </summary>
    public class PreviewPageIntent
    {
        public string Title { get; set; }

        public string Url { get; set; }

        public bool AllowPDFSharing { get; set; }

        public Func<bool> IsStarred { get; set; }

        public Func<Task> ToggleStarred { get; set; }

        public Func<bool> IsOpened { get; set; }

        public Action SetOpened { get; set; }
    }
}
