using System.Windows.Input;

namespace App.Platform.Models
{
    /// <summary>
    /// Model for master detail tab item
    /// </summary>
    public class TabItemModel
    {
        /// <summary>
        /// Title to show in tab
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Icon to show in tab
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Command to execute when user clicked on tab
        /// </summary>
        public ICommand Command { get; set; }
    }
}
