using App.Platform.Forms.Controls;
using Xamarin.Forms;

namespace App.Platform.Forms
{
    /// <summary>
    /// ListView cell counterpart of CollectionViewCell; SetupUI runs on the first binding, after
    /// the subclass constructor has set its fields.
    /// </summary>
    public class ViewCell : Xamarin.Forms.ViewCell
    {
        private bool _isSetUp;

        public TintImage ArrowImage { get; set; }

        public Label NameLabel { get; set; }

        public object Model { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!_isSetUp)
            {
                _isSetUp = true;
                SetupUI();
            }

            // A null context leaves Model as it was.
            if (BindingContext != null)
            {
                Model = BindingContext;
                OnModelUpdated(BindingContext);
            }
        }

        protected virtual void SetupUI()
        {
        }

        protected virtual void OnModelUpdated(object model)
        {
        }

        protected virtual Image GetArrowImage()
        {
            // Created once and reused, so every call returns the same image.
            if (ArrowImage == null)
            {
                ArrowImage = new TintImage
                {
                    StyleClass = new[] { "ImageViewCellArrowImage" },
                    ClassId = "ViewCellArrowImage"
                };
            }

            return ArrowImage;
        }

        public virtual void SetBindings(params string[] propNameBindings)
        {
        }
    }
}
