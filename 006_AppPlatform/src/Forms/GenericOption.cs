namespace App.Platform.Forms
{
    /// <summary>
    /// Generic Option
    /// </summary>
    public class GenericOption<Type1>
    {
        public string Title { get; set; }
        public Type1 Value { get; set; }
        public string Description { get; set; }
    }
}
