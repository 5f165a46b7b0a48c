/*
 * Picks the cell template for a workout row from the row's expand flag. The collapsed and expanded
 * templates are built once and reused. Each instantiation resolves its cell through Resolver.
 */
using Xamarin.Forms;
using App.Platform.Ioc;
using Member.Base.ViewModels.Cells;
using Member.Base.Cells.CollectionCells;
using Member.Base.Cells.CollectionCells.TS1;
using CollectionWorkoutCell = Member.Base.Cells.CollectionCells.TS1.CollectionWorkoutCell;

namespace Member.Base.Pages.Workouts.TS1
{
    public class WorkoutTemplateSelector : DataTemplateSelector
    {
        private DataTemplate WorkoutTemplate { get; }
        private DataTemplate WorkoutExpandTemplate { get; }

        public WorkoutTemplateSelector()
        {
            WorkoutTemplate = new DataTemplate(() => Resolver.Resolve<CollectionWorkoutCell>());
            WorkoutExpandTemplate = new DataTemplate(() => Resolver.Resolve<CollectionWorkoutExpandedCell>());
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is WorkoutViewModel viewModel)
            {
                // Only IsExpand equal to false gives the collapsed cell; any other value gives the
                // expanded one.
                if (viewModel.IsExpand == false)
                {
                    return WorkoutTemplate;
                }
                return WorkoutExpandTemplate;
            }
            // Items that are not WorkoutViewModel get no template.
            return null;
        }
    }
}
