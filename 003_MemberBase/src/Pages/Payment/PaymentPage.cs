/*
 * Base for payment pages, binding them to a PaymentPageIntent for their checkout data.
 */
using App.Platform.Forms.Pages;

namespace Member.Base.Pages.Payment
{
    public class PaymentPage : AsyncContentPageWithIntent<PaymentPageIntent>
    {
    }
}
