/*
 * An announcement category cell that adds a title strip below the base cell's background image.
 * SetupUI creates the label, and AddChildrenAndLayout gives it the bottom 30 units, with the image
 * filling the space above and the loading layout drawn as a 30 by 30 square near the top right.
 * OnModelUpdated copies the model's Title into the label.
 */
using System;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using Brasalia.Core.Api.Models.Serialize.AnnouncementCategory;
using Xamarin.Forms;
using Index = Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index;

namespace Member.Base.Views
{
	public class WELTENEXAnnouncementCategoryCell : EscapeAnnouncementCategoryCell
    {
        public Label TitleLabel { get; set; }
        public const double TitleLabelHeight = 30;

		protected override void SetupUI()
		{
			base.SetupUI();

            TitleLabel = new Label
            {
                ClassId = "Title",
                VerticalTextAlignment = TextAlignment.Center
            };
		}

        protected override void AddChildrenAndLayout(double width, double height)
        {
            var outerStackLayout = new ExtendedStackLayout();
            outerStackLayout.Children.Add(BackgroundImage);
            Children.Add(outerStackLayout, new Rectangle(0, 0, width, height - TitleLabelHeight));
            // x is width - 40, so with a width of 200 the square spans 160 to 190 and leaves 10 at
            // the right edge. TitleLabelHeight doubles as its side length.
            Children.Add(LoadingLayout, new Rectangle((width - 40), (10), TitleLabelHeight, TitleLabelHeight), AbsoluteLayoutFlags.None);
            Children.Add(TitleLabel, new Rectangle(0, (height - TitleLabelHeight), width, TitleLabelHeight));
        }
        
        public override void OnModelUpdated(object model)
        {
            base.OnModelUpdated(model);
            TitleLabel.Text = (Model as Index).Title;
        }
    }
}
