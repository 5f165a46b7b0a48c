/*
 * Draws a toggle row with a label in a stretching column and an arrow image in a fixed 15-unit
 * column. Its look changes only through style classes, which Update adds or removes. The
 * constructor calls Update once, so the initial state matches isExpanded.
 */
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using Xamarin.Forms;

namespace Member.Base.Views
{
    public class ShowExpandView : Grid
    {
        private Label _showLabel;
        private TintImage _arrowImage;

        public ShowExpandView(bool isExpanded = false)
        {
            ColumnSpacing = 5;

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition
                {
                    Width = GridLength.Star
                },
                new ColumnDefinition
                {
                    Width = 15
                }
            };

            _showLabel = new Label();
            _showLabel.SetStyleClass("ExpandTouchViewShowLabel");
            
            _arrowImage = new TintImage();
            _arrowImage.SetStyleClass("ExpandTouchViewArrowImage");

            Children.Add(_showLabel);
            Children.Add(_arrowImage, 1, 0);

            Update(isExpanded);
        }

        /// <summary>
        /// Label and arrow must change together: true adds the Hide variant of each one's class,
        /// and false removes both again.
        /// </summary>
        public void Update(bool isShow)
        {
            if (isShow)
            {
                _showLabel.AddStyleClass("ExpandTouchViewHideLabel");
                _arrowImage.AddStyleClass("ExpandTouchViewArrowImageHide");
            }
            else
            {
                _showLabel.DeleteStyleClass("ExpandTouchViewHideLabel");
                _arrowImage.DeleteStyleClass("ExpandTouchViewArrowImageHide");
            }
        }
    }
}
