/*
 * Subclasses the base filter toolbar unchanged, marked as its provider.
 */
using App.Platform.Ioc;

namespace Member.Frame.Views.Filter
{
    
    [Provides(typeof(Base.Views.Filter.FilterBottomToolbar))]
    public class FilterBottomToolbar : Base.Views.Filter.FilterBottomToolbar
    {
    }
}
