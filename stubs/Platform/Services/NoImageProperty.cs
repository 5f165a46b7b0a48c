// Stands in for the phone's icon and background renderers (005): the image is kept, not drawn.
using App.Platform.Forms.FSS.Renderers;
using Xamarin.Forms;

namespace Stubs.Platform.Services
{
    /// <summary>An image property with no native element to put the image on.</summary>
    public class NoImageProperty<TProperty> : ImageProperty<TProperty>
    {
        static readonly BindableProperty Renderer = BindableProperty.CreateAttached("Renderer", typeof(object), typeof(NoImageProperty<TProperty>), null);

        protected override BindableProperty RendererProperty => Renderer;

        public override void SetImageToNativeElement(VisualElement element, object nativeImage)
        {
        }

        protected override void ClearImageFromNativeElement(VisualElement element)
        {
        }
    }
}
