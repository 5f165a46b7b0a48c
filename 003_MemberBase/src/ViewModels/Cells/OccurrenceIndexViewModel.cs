/*
 * Adds no members of its own to ElementViewModel and has only a parameterless constructor.
 */
using App.Platform.Services.PreferenceService;
using App.Platform.Services.SettingsService;
using App.Platform.ViewModels;

namespace Member.Base.ViewModels.Cells
{
    public class OccurrenceIndexViewModel : ElementViewModel
    {
        public OccurrenceIndexViewModel()
        {
        }
    }
}
