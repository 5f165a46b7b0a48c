/*
 * List cell showing a trainer's name and a 40 by 40 circular photo, followed by an arrow image.
 * The model is expected to be a trainer Index.
 */
using System;
using Xamarin.Forms;
using App.Platform.Forms;
using Member.Base.Api.Models.Serialize.Trainer;
using App.Platform.Ioc;
using App.Platform.Forms.Controls;
using App.Platform.Extensions;
using Index = Member.Base.Api.Models.Serialize.Trainer.Index;

namespace Member.Base.Cells
{
    [Provides(typeof(TrainerCell))]
    public class TrainerCell : App.Platform.Forms.ViewCell
    {
        public CircleImage Image { get; set; }
        public ExtendedLabel TitleLabel;

        public TrainerCell() : base()
        {
            // The label is made in the constructor, while the image and layout are made in
            // SetupUI.
            TitleLabel = new ExtendedLabel { StyleClass = new[] { "TrainerCellStackLayoutExtendedLabel" } };
        }

        protected override void SetupUI()
        {
            Image = new CircleImage { StyleClass = new[] { "TrainerCellStackLayoutCachedImage" }, WidthRequest = 40, HeightRequest = 40 };

            View = new StackLayout
            {
                StyleClass = new[] { "TrainerCellStackLayout" },
                Children = { Image, TitleLabel, GetArrowImage() }
            };
        }

        protected override void OnModelUpdated(object model)
        {
            var trainer = model as Index;
            TitleLabel.Text = trainer.Name;
            // Image?.Url gives null when the trainer has no image; the call also receives the name
            // "trainer_profile_image_placeholder".
            Image.SourceFromCache(trainer.Image?.Url, "trainer_profile_image_placeholder", ImageResolution.Regular);
        }
    }
}
