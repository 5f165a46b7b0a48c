/*
 * Image picker tile whose Attachment bindable property holds either a local Path or a remote Url.
 * Any change to Attachment reloads the displayed image, preferring Path. SelectAttachment, set as
 * the layout's Command, opens an action sheet. From it the user can pick a photo, remove the
 * current one or view it full screen. A picked photo is orientation-normalised, stored as a new
 * Attachment and reported through ImageChanged.
 */
using System;
using App.Platform.Extensions;
using App.Platform.Forms.Pages.Common;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Media;
using App.Platform.Services.Navigation;
using Brasalia.Core.Api.Fields;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    public class PickImageControl : CommandRelativeLayout
    {
        /// <summary>
        /// Two-way binding, so an attachment picked or removed here flows back to the bound source.
        /// </summary>
        public static BindableProperty AttachmentProperty = BindableProperty.Create(nameof(Attachment), typeof(Attachment), typeof(PickImageControl), new Attachment(), BindingMode.TwoWay, null, OnAttachmentChanged);
        private bool _enabled = true;
        
        private static void OnAttachmentChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = (PickImageControl)bindable;
            control.Attachment = (Attachment)newvalue;
            // Loads Path first, then Url, at the R256 resolution, with Placeholder as the fallback
            // image.
            control.ImageControl.SourceFromCache(control.Attachment?.Path ?? control.Attachment?.Url, control.Placeholder, ImageResolution.R256);
        }
        
        public Attachment Attachment
        {
            get => (Attachment)GetValue(AttachmentProperty);
            set => SetValue(AttachmentProperty, value);
        }

        public bool Enabled
        {
            get => _enabled;
            // Disabling also hides the change-photo icon; SelectAttachment returns at once while
            // disabled.
            set
            {
                PhotoImage.IsVisible = value;
                _enabled = value;
            }
        }

        public string Placeholder { get; set; }

        public Image ImageControl { get; set; }
        public Image PhotoImage { get; set; }

        public Action ImageChanged { get; set; }

        public bool CanShowFullScreen { get; set; }

        public PickImageControl()
        {
            ImageControl = new Image { Aspect = Aspect.AspectFill };
            int size = 30;
            PhotoImage = new Image { Source = "change_image_icon", VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, WidthRequest = size, HeightRequest = size };

            
            // The cast picks the RelativeLayout overload that takes a constraint.
            Children.Add(ImageControl, (Constraint)null);
            

            Command = new Command(SelectAttachment);
        }

        
        public virtual async void SelectAttachment()
        {
            if (!Enabled)
                return;

            ILocalization localization = Resolver.Resolve<ILocalization>();
            IDialogService dialogService = Resolver.Resolve<IDialogService>();

            string title = null;
            string cancel = localization.ImagePickerMenu.Cancel;
            // Remove is offered only when a remote Url exists; an attachment with only a local
            // Path gets no remove option.
            string remove = Attachment?.Url == null ? null : localization.ImagePickerMenu.Remove;

            // The Show option is passed only when full-screen viewing is allowed and there is a
            // path or url to open; otherwise null takes its place.
            var action = await dialogService.PushActionSheet(title, cancel, remove, new[] { localization.ImagePickerMenu.PickImage, (CanShowFullScreen && (Attachment?.Url != null || Attachment?.Path != null)) ? localization.ImagePickerMenu.Show : null });
            if (string.IsNullOrEmpty(action) || action == localization.ImagePickerMenu.Cancel)
            {
                return;
            }

            FileResult mediaFile = null;
            try
            {
                if (action == localization.ImagePickerMenu.PickImage)
                {
                    mediaFile = await MediaPicker.PickPhotoAsync();
                }
                if (action == localization.ImagePickerMenu.TakeImage)
                {
                    var options = new MediaPickerOptions();
                    mediaFile = await MediaPicker.CapturePhotoAsync(options);

                    mediaFile = await mediaFile.LoadPhotoAsync();
                }

                // Clearing Attachment goes through the bindable property, so the image resets to
                // the placeholder before listeners are told.
                if (action == localization.ImagePickerMenu.Remove)
                {
                    Attachment = null;
                    ImageChanged?.Invoke();
                    return;
                }

                if (action == localization.ImagePickerMenu.Show)
                {
                    await Resolver.Resolve<INavigationService>().NavigateToAsync<object, FullScreenImagePage>(Attachment?.Path ?? Attachment?.Url, false);
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }
            

            if (mediaFile != null)
            {
                string newPath;
                try
                {
                    newPath = await Resolver.Resolve<INormalizeImageOrientation>().NormalizeImage(mediaFile.FullPath);
                }
                catch
                {
                    newPath = mediaFile.FullPath;                    
                }

                // Assigning a new Attachment fires OnAttachmentChanged, which shows the new image
                // before ImageChanged runs.
                Attachment = new Attachment
                {
                    Path = newPath,
                    ContentType = Attachment.AttachmentTypeEnum.Saved.ToEnumString()
                };

                ImageChanged?.Invoke();
            }
        }

    }
}
