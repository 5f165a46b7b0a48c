using Xamarin.Forms;

namespace App.Platform.Forms
{
    #region BaseBottomToolbar class

    /// <summary>
    /// Base for bottom toolbars; the Update overloads do nothing here and are meant for subclasses.
    /// </summary>
    public class BaseBottomToolbar : StackLayout
    {
        // Title used (Label component) instead of Title (Page title property)

        public virtual string Title { get; set; } = string.Empty;

        public virtual void Update() { }

        public virtual void Update(object obj) { }
    }
    #endregion

}
