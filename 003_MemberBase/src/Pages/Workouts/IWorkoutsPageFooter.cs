namespace Member.Base.Pages.Workouts
{
    /// <summary>
    /// A view an app registers to be added under the workouts list.
    /// </summary>
    public interface IWorkoutsPageFooter
    {
    }
}
