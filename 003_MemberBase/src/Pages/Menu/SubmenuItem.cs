/*
 * A menu row whose tap shows a submenu overlay listing Entries, handing the overlay the optional
 * cancel action. Callers may replace Command after construction, so the row runs an entry's
 * command directly with no overlay.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Member.Base.Pages.Menu
{
    public class SubmenuItem : Item
    {
        public List<Views.Submenu.SubmenuItem> Entries { get; set; } = new List<Views.Submenu.SubmenuItem>();
        private readonly Action _onCancelAction;
        
        public SubmenuItem()
        {
            Command = new Command(async () => { await ShowOverlayWithOptions(); });
        }
        public SubmenuItem(Action onCancelAction) : this()
        {
            _onCancelAction = onCancelAction;
        }
        
        public async Task ShowOverlayWithOptions()
        {
            // A new overlay is built on every tap from the current Entries, so entries added after
            // construction still appear.
            await new Member.Base.Views.Submenu(onCancelAction: _onCancelAction)
            {
                Entries = this.Entries
            }.ShowAsync();
        }
    }
}
