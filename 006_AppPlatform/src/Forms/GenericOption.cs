/*
 * Holds an option's display title, its optional description and the typed value it stands for.
 */
namespace App.Platform.Forms
{
    /// <summary>
    /// Generic Option
    /// </summary>
    public class GenericOption<T>
    {
        public string Title { get; set; }
        public T Value { get; set; }
        public string Description { get; set; }
    }
}
