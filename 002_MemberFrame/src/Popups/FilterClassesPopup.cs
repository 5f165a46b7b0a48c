/*
 * After the base rebuilds the filter entries, the clear button is added again so it sits after
 * them in FiltersView.
 */
using System;
using System.Collections.Generic;
using App.Platform.Forms.Controls.BottomToolbars;
using App.Platform.Ioc;

namespace Member.Frame.Popups
{
    [Provides(typeof(Base.Popups.FilterClassesPopup))]
    public class FilterClassesPopup : Base.Popups.FilterClassesPopup
    {
        public override void Update(List<Func<RollerEntryItem>> entryCreators)
        {
            base.Update(entryCreators);
            
            FiltersView.Children.Add(ClearButton); // Fix position
        }
    }
}
