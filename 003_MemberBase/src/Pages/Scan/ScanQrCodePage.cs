/*
 * Declares a scan page that adds nothing to its asynchronous intent-page base.
 */
using App.Platform.Forms.Pages;

namespace Member.Base.Pages.Scan
{
    public class ScanQrCodePage : AsyncContentPageWithIntent<EmptyIntent>
    {
        public ScanQrCodePage()
        {
            
        }
    }
}
