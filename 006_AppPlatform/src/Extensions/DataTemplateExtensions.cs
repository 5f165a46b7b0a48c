/*
 * Wraps a data template so every item it creates gets a visual state group whose Selected state
 * sets the given background color. The Normal state has no setters, so when an item leaves the
 * selected state the setter is dropped and the element's own background applies again.
 */
using Xamarin.Forms;

namespace App.Platform.Extensions
{
    public static class DataTemplateExtensions
    {
        public static DataTemplate WithSelectedBackgroundColor(this DataTemplate template, Color backgroundColor)
        {
            return new DataTemplate(() =>
            {
                var content = template.CreateContent() as VisualElement;

                var bgSetter = new Setter
                {
                    Value = backgroundColor,
                    Property = VisualElement.BackgroundColorProperty
                };

                var visualStateGroup = new VisualStateGroup
                {
                    Name = "Common",
                    TargetType = typeof(Grid)
                };
                var normalVisualState = new VisualState
                {
                    Name = "Normal",
                    TargetType = typeof(Grid)
                };
                var selectedVisualState = new VisualState
                {
                    Name = "Selected",
                    TargetType = typeof(Grid),
                    Setters = { bgSetter }
                };

                visualStateGroup.States.Add(normalVisualState);
                visualStateGroup.States.Add(selectedVisualState);

                // Groups are attached to each created item, so every element owns its own states
                // instead of sharing one list.
                VisualStateManager.SetVisualStateGroups(content, new VisualStateGroupList { visualStateGroup });

                return content;
            });
        }
    }
}
