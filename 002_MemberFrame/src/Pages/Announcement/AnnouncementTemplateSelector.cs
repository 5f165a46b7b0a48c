/*
 * Chooses the cell template for each announcement in a collection. Collapsed view models get the
 * resolved CollectionAnnouncementCell and expanded ones get CollectionAnnouncementExpandCell; any
 * other item gets no template.
 */
using App.Platform.Ioc;
using Member.Base.Cells.CollectionCells;
using Member.Frame.ViewModels.Cells;
using Xamarin.Forms;

namespace Member.Frame.Pages.Announcement
{
    public class AnnouncementTemplateSelector : DataTemplateSelector
    {
        DataTemplate AnnouncementTemplate { get; }

        DataTemplate AnnouncementExpandTemplate { get; }

        public AnnouncementTemplateSelector()
        {
            // The collapsed template builds its cell through the resolver each time, while the
            // expanded template constructs the Frame expand cell type directly.
            AnnouncementTemplate = new DataTemplate(Resolver.Resolve<CollectionAnnouncementCell>);
            AnnouncementExpandTemplate = new DataTemplate(typeof(Cells.CollectionCells.CollectionAnnouncementExpandCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is AnnouncementViewModel announcement)
            {
                if (!announcement.IsExpand)
                {
                    return AnnouncementTemplate;
                }

                return AnnouncementExpandTemplate;
            }

            return null;
        }
    }
}
