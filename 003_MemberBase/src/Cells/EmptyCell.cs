using App.Platform.Forms;
using App.Platform.Ioc;
using Xamarin.Forms;

namespace Member.Base.Cells
{
    /// <summary>
    /// List cell whose content is only an image, which callers set through the public Image
    /// property.
    /// </summary>
    [Provides(typeof(EmptyCell))]
    public class EmptyCell : App.Platform.Forms.ViewCell
    {
        /// <summary>
        /// Created once with the cell, so callers can set its source before or after SetupUI wraps
        /// it in the stack.
        /// </summary>
        public Image Image { get; set; } = new Image();

        protected override void SetupUI()
        {
            View = new StackLayout
            {
                Children = { Image }
            };
        }
    }
}
