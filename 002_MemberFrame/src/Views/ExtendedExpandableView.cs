/*
 * Builds an expandable section whose header is a title label with an arrow image and whose body is
 * the given content view. The arrow animates to 180 degrees when the view expands and back to 0
 * when it collapses.
 */
using System.Collections.Generic;
using Expandable;
using Xamarin.Forms;

namespace Member.Frame.Views
{
    public class ExtendedExpandableView : ExpandableView
    {
        readonly Image _arrowImage;

        public ExtendedExpandableView(string title, string backgroundColorStyleClass, View content)
        {
            // The caller's background style class comes first, followed by the shared
            // ExpandablePrimaryLayout class.
            var primaryLayout = new StackLayout
            {
                StyleClass = new List<string> { backgroundColorStyleClass, "ExpandablePrimaryLayout" }
            };

            primaryLayout.Children.Add(new Label { Text = title, StyleClass = new List<string> { "SectionTitleLabel" }});

            _arrowImage = new Image { StyleClass = new List<string> { "ArrowImage" } };
            
            primaryLayout.Children.Add(_arrowImage);
            
            PrimaryView = primaryLayout;
            SecondaryView = content;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            
            if (propertyName == IsExpandedProperty.PropertyName)
            {
                _arrowImage.RotateTo(IsExpanded ? 180 : 0);    
            }
        }
    }
}
