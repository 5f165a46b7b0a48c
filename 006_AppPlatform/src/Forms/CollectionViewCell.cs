/*
 * Base for cell-like content views: subclasses build their UI in SetupUI and react to new data in
 * OnModelUpdated, and this class calls both.
 */
using App.Platform.Forms.Controls;
using Xamarin.Forms;

namespace App.Platform.Forms
{
	public class CollectionViewCell : ContentView
	{
		public TintImage ArrowImage { get; set; }

		public CollectionViewCell ()
		{
			// SetupUI is virtual and runs from the base constructor: after a subclass's field
			// initialisers, before its constructor body.
			SetupUI();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// A null context is ignored, so Model keeps its previous value. Otherwise the context
			// becomes Model, the subclass is notified, and an open SwipeToView action view is
			// dismissed.
			if (BindingContext != null) {

				Model = BindingContext;
				OnModelUpdated(BindingContext);
				CloseActionView();
			}
		}

			public object Model {
			get;
			set;
		}

		private void CloseActionView()
		{
			if((Content as SwipeToView) is SwipeToView swipeToView)
			{
				swipeToView.DismissActionView();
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
			// Created once and reused on every later call.
			if (ArrowImage == null) {
				ArrowImage = new TintImage {
					StyleClass = new [] {"ImageViewCellArrowImage"},
					ClassId = "ViewCellArrowImage"
				};
			}

			return ArrowImage;
		}

		public bool ShouldHighLight { get; set; }

		public virtual void SetBindings(params string [] propNameBindings)
		{
		}
	}
}
