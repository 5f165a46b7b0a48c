/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using Xamarin.Forms;

namespace Member.Base.Views.Base
{
    public class LayoutView
    {
        public LayoutView()
        {
        }
    }
}
