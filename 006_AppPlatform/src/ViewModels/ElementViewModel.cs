/*
 * Wraps an arbitrary, untyped model object in an ExtendedBindableObject-derived view-model.
 */
namespace App.Platform.ViewModels
{
	public class ElementViewModel: ExtendedBindableObject
	{
		public object Model { get; set; }
		
		public ElementViewModel()
		{
		}
		
		public ElementViewModel(object model)
		{
			Model = model;
		}
	}
}
