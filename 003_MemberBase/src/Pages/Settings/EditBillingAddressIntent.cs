/*
 * Carries which address, billing or shipping, the edit page should open.
 */
using App.Platform.Forms.Pages;

namespace Member.Base.Pages.Settings
{
    public class EditBillingAddressIntent : EmptyIntent
    {
        public EditBillingAddressIntentType Type { get; set; }
    }
}
