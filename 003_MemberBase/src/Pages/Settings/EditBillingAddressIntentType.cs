/*
 * Chooses which address an edit applies to; None is the default.
 */
using Xamarin.Forms;
using Brasalia.Core.Api;
using Member.Base.Api.Models;

namespace Member.Base.Pages.Settings
{
    public enum EditBillingAddressIntentType
    {
        None,
        Billing,
        Shipping,
    }
}
