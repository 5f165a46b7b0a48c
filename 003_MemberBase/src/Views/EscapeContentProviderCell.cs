/*
 * Shows one lookup item as a tile whose tap runs a command supplied from outside, passing the
 * model as its parameter. OnModelUpdated copies the Command field into the tap recognizer and
 * binds the title and image.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;

using Brasalia.Core.Api.Models.Serialize.Club;

namespace Member.Base.Views
{
    [Provides(typeof(EscapeContentProviderCell))] 
    public class EscapeContentProviderCell : EscapeCell
    {
        public Object Model { get; set; }
        public ICommand Command;

        protected override void SetupUI()
        {
            base.SetupUI();
            var tapGestureRecognizer = new TapGestureRecognizer();
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// Command must be set before this call; a later change has no effect until the next call.
        /// A model that is not a Lookup is stored but leaves the earlier title and image in place.
        /// </summary>
        public virtual void OnModelUpdated(Object model)
        {
            Model = model;
            (GestureRecognizers[0] as TapGestureRecognizer).Command = Command;
            (GestureRecognizers[0] as TapGestureRecognizer).CommandParameter = Model;

            if (Model is Lookup)
            {
                Lookup workoutCategory = Model as Lookup;
                TitleLabel.Text = workoutCategory.Title;

                if (!String.IsNullOrEmpty(workoutCategory.ImageUrl))
                    BackgroundImage.SourceFromCache(workoutCategory.ImageUrl, resolution: ImageResolution.high);

                UpdateStyles(workoutCategory);
            }
        }

        protected void UpdateStyles(Lookup workoutCategory)
        {
            ClassId = "";
        }
    }
}
