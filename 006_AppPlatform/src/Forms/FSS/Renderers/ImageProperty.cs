/*
 * Attaches a named image to a Xamarin.Forms element's native view. Subclasses supply the bindable
 * property that holds the renderer, and the native set and clear steps. Apply records the image
 * name under the element's Id and then checks the element's size in SetImage. Reset forgets the
 * name and clears the native image, but only when a name was recorded. OnImageChanged keeps the
 * last descriptor per element Id and skips its callback when the same descriptor comes in again.
 */
using App.Platform.Ioc;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace App.Platform.Forms.FSS.Renderers
{
	public abstract class ImageProperty<TProperty>
	{
		protected ConcurrentDictionary<Guid, string> svgImageMap = new ConcurrentDictionary<Guid, string>();

		protected ConcurrentDictionary<Guid, string> currentSvgDescriptors = new ConcurrentDictionary<Guid, string>();

		protected abstract BindableProperty RendererProperty { get; }
		
		public abstract void SetImageToNativeElement(VisualElement element, object nativeImage);

		protected abstract void ClearImageFromNativeElement(VisualElement element);
		
		protected ISvgImageProvider svgImageProvider { get { return Resolver.Resolve<ISvgImageProvider>(); } }

		public void Apply(VisualElement element, Aspect aspect, string image, Thickness? padding = null, Color? tintColor = null)
		{
			this.svgImageMap[element.Id] = image;

			this.SetImage(element, aspect, padding, tintColor);
		}

		public void Reset(VisualElement element)
		{
			if (this.svgImageMap.ContainsKey(element.Id))
			{
				this.svgImageMap.TryRemove(element.Id, out string value);

				this.ClearImageFromNativeElement(element);
			}
		}

		public object GetRenderer(VisualElement element)
		{
			return element.GetValue(this.RendererProperty);
		}

		/// <summary>
		/// Always waits at least once, then polls every 10 ms while the renderer is null, stopping
		/// after the sixth delay (count reaches 6). That is about 60 ms at most, and it returns
		/// without error even if no renderer appeared.
		/// </summary>
		public async Task WaitRenderer(VisualElement element)
		{
			int count = 0;

			do
			{
				await Task.Delay(10);
				count++;
			}
			while (count <= 5 && this.GetRenderer(element) == null);
		}

		/// <summary>
		/// The requested size wins only when both WidthRequest and HeightRequest are non-negative
		/// (Forms uses -1 for unset); otherwise the laid-out size is used. For example,
		/// WidthRequest 40 with HeightRequest -1 falls back to Width and Height, and a zero or
		/// negative result, as happens before the first layout, returns early.
		/// </summary>
		protected void SetImage(VisualElement element, Aspect aspect, Thickness? padding = null, Color? tintColor = null)
		{
			Size viewSize = new Size(element.Width, element.Height);

			if (element.WidthRequest >= 0 && element.HeightRequest >= 0)
			{
				viewSize = new Size(element.WidthRequest, element.HeightRequest);
			}

			if (viewSize.Width <= 0 || viewSize.Height <= 0)
			{
				return;
			}

			this.svgImageMap.TryGetValue(element.Id, out string imageName);
		}

		/// <summary>
		/// A repeated identical description for the same element is ignored. The new description is
		/// stored before process runs, so a throwing process still counts as applied.
		/// </summary>
		protected void OnImageChanged(VisualElement element, string imageDescription, Action process)
		{
			if (this.currentSvgDescriptors.TryGetValue(element.Id, out string descriptor) && descriptor == imageDescription)
			{
				return;
			}

			this.currentSvgDescriptors[element.Id] = imageDescription;

			process();
		}
	}
}
