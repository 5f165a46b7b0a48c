namespace Member.Base.Pages.Workouts
{
    /// <summary>
    /// A view an app registers to be added under the workout categories.
    /// </summary>
    public interface IEscapeWorkoutCategoriesPageFooter
    {
    }
}
