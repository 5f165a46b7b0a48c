using Xamarin.Forms;
using Brasalia.Core.Api;
using Member.Base.Api.Controllers.Accounts;
using Member.Base.Api.Models;
using Member.Base.Api.Models.Serialize.Member;
using Brasalia.Core.Extensions;
using Brasalia.Core.ViewModel;

namespace Member.Base.Pages.Settings
{
    /// <summary>
    /// None is the default so a page opened without an intent edits neither address.
    /// </summary>
    public enum EditBillingAddressIntentType
    {
        None,
        Billing,
        Shipping,
    }
}
