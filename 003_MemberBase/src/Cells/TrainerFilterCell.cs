/*
 * Cell for a trainer filter list, showing a circular photo and the trainer's name cased through
 * UIConfig.ToUpperIfConfigured. Unlike TrainerCell, it has no arrow image and no fixed image size.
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
    [Provides(typeof(TrainerFilterCell))]
    public class TrainerFilterCell : App.Platform.Forms.ViewCell
    {
        public CircleImage Image { get; set; }

        protected override void SetupUI()
        {
            // NameLabel is created here each time SetupUI runs, before the layout that holds it.
            NameLabel = new Label { StyleClass = new[] { "TrainerFilterCellStackLayoutLabel" } };
            Image = new CircleImage { StyleClass = new[] { "TrainerFilterCellStackLayoutCircleImage" } };

            View = new StackLayout
            {
                StyleClass = new[] { "TrainerFilterCellStackLayout" },
                Children = { Image, NameLabel }
            };
        }

        protected override void OnModelUpdated(object model)
        {
            // Expects a trainer Index; the name and the image URL both come from it.
            var trainer = model as Index;

            NameLabel.Text = UIConfig.ToUpperIfConfigured(trainer.Name);
            // Same image call as TrainerCell, so both lists show a trainer without a photo the
            // same way.
            Image.SourceFromCache(trainer.Image?.Url, "trainer_profile_image_placeholder", ImageResolution.Regular);
        }
    }
}
