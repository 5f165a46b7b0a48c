/*
 * Declares a Page behavior that adds no overrides or members of its own.
 */
using Xamarin.Forms;

namespace Member.Base.Pages.Services
{
    internal class EmptyPageBehavior : Behavior<Page>
    {
    }
}
