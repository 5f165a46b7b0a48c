/*
 * Lets the member write feedback, optionally attach one image or video, and send it with
 * FeedbackController, then reports success or the first server error in an alert. Attachment and
 * AttachmentType hold the chosen file between SelectAttachment and SendFeedback, and UpdateUI
 * rewrites the attach button and description from AttachmentType. When Trainer is set, the title
 * names the trainer and the feedback is addressed to that trainer's id.
 */
using App.Platform;
using App.Platform.Ioc;
using App.Platform.Extensions;
using App.Platform.Forms.Pages;
using App.Platform.Services.LauncherService;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Collections.Generic;
using SkiaSharp;
using Member.Base.Api.Models.Serialize.Trainer;
using Member.Base.Api.Models.Feedbacks.Create;
using Member.Base.Api.Models.Serialize.Feedback;
using Member.Base.Api.Controllers.Users;
using Brasalia.Core.Api.Fields;
using AttachmentField = Brasalia.Core.Api.Fields.Attachment;

namespace Member.Base.Pages.Feedback
{
	[Provides(typeof(FeedbackPage))]
	public class FeedbackPage : AsyncContentPageWithIntent<EmptyIntent>
	{
		public ToolbarItem ToolbarSendButton { get; set; }
		public Editor TextArea { get; set; }
		public Label AttachmentDescription { get; set; }
		public Button AttachButton { get; set; }
		public Button SendButton { get; set; }
		public Attachment.AttachmentTypeEnum AttachmentType { get; set; }
		public FileResult Attachment { get; set; }

		/// <summary>
		/// Optional; when null the feedback goes out with no SendToUserId and the generic title
		/// stays.
		/// </summary>
		public Member.Base.Api.Models.Serialize.Trainer.Show Trainer { get; set; }

		protected override void SetupControls()
		{
			Title = Localization.FeedbackPage.Title;

			TextArea = new Editor()
			{
				Placeholder = Localization.FeedbackPage.TextAreaPlaceholder,
				HeightRequest = 340,
				TextColor = Color.Black
			};

			AttachmentDescription = new Label()
			{
				StyleClass = new List<string>() { "StackLayoutStackLayoutLabel" },
			};

			AttachButton = new Button()
			{
				StyleClass = new List<string>() { "StackLayoutStackLayoutButton" },
				Command = new Command(SelectAttachment),
			};

			// Runs after both attachment controls are created, because UpdateUI writes their text,
			// showing the text for the starting AttachmentType.
			UpdateUI();
		}

		protected override void OnIntentSet()
		{
			base.OnIntentSet();

			if (Trainer != null)
			{
				Title = string.Format(Localization.FeedbackPage.PersonalTitle, Trainer.FirstName);
			}
		}

		protected override void SetupLayout()
		{
			Content = new StackLayout()
			{
				StyleClass = new List<string>() { "StackLayout" },
				Children = {
					TextArea,
					new StackLayout()
					{
						StyleClass = new List<string>() { "StackLayoutStackLayout" },
						Children = {
							AttachmentDescription,
							AttachButton
						},
					},
				},
			};
		}

		protected override void SetupToolbar()
		{
			SendButton = new Button()
			{
				StyleClass = new List<string>() { "ToolbarLayoutButtonToolbarRectangleButton" },
				ClassId = "ToolbarRectangleButton",
				Command = new Command(SendFeedback),
				Text = Localization.FeedbackPage.SendButtonText,
			};

			ToolbarElements.Add(SendButton);
		}

		protected virtual async void SendFeedback()
		{
			// Disabled for the length of the request so repeated taps can't send the same feedback
			// twice; it is re-enabled before the alert.
			SendButton.IsEnabled = false;

			var requestFeedback = new Request
			{
				Feedback = new Form
				{
					Text = TextArea.Text,
					SendToUserId = Trainer?.Id,
				}
			};

			// Only a chosen file adds the attachment field, carrying its type and local path.
			if (Attachment != null)
			{
				requestFeedback.Feedback.Filename = new AttachmentField
				{
					ContentType = AttachmentType.ToEnumString(),
					Path = Attachment.FullPath,
				};
			}

			var response = await new FeedbackController().CreateAsync(requestFeedback);

			SendButton.IsEnabled = true;

			// Only the first error is shown. Its message is looked up by the field it is on and
			// its type, and a missing key throws into the empty catch, leaving the unknown-error
			// text.
			if (response?.Feedback?.Errors?.Count > 0)
			{
				var error = response.Feedback.Errors[0];

				var message = Localization.SettingsEditBillingAddressPage.UnknownError;

				try
				{
					message = Localization.SettingsChangePasswordPage.Errors[error.On][error.Type];
				}
				catch { }

				await DisplayAlert(
					Localization.SettingsEditBillingAddressPage.Error,
					message.ToUpperPopUpIfConfigured(),
					Localization.SettingsEditBillingAddressPage.Ok
				);
			}
			else
			{
				await DisplayAlert(
					Localization.SettingsEditBillingAddressPage.Success,
					Localization.FeedbackPage.SuccessMessage.ToUpperPopUpIfConfigured(),
					Localization.SettingsEditBillingAddressPage.Ok
				);
			}

			// The text is cleared after both the error alert and the success alert.
			TextArea.Text = "";
		}

		protected virtual async void SelectAttachment()
		{
			try
			{
				// The remove choice appears only while a file is attached; passing null as the
				// destructive text leaves it out of the sheet.
				var action = await DisplayActionSheet(
				   null,
				   Localization.ImagePickerMenu.Cancel,
				    Attachment != null ? Localization.ImagePickerMenu.Remove : null,
				   Localization.ImagePickerMenu.TakeImage,
				   Localization.ImagePickerMenu.PickImage,
				   Localization.ImagePickerMenu.PickVideo
				);

				if (action == Localization.ImagePickerMenu.PickImage)
				{
					Attachment = await MediaPicker.PickPhotoAsync();
					AttachmentType = AttachmentField.AttachmentTypeEnum.Image;
				}

				if (action == Localization.ImagePickerMenu.TakeImage)
				{
					Attachment = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions());
					AttachmentType = AttachmentField.AttachmentTypeEnum.Image;

					// A captured photo is replaced by the result of LoadPhotoAsync before it is
					// kept.
					Attachment = await Attachment.LoadPhotoAsync();
				}

				if (action == Localization.ImagePickerMenu.PickVideo)
				{
					Attachment = await MediaPicker.PickVideoAsync();
					AttachmentType = AttachmentField.AttachmentTypeEnum.Video;
				}

				if (action == Localization.ImagePickerMenu.TakeVideo)
				{
					Attachment = await MediaPicker.CaptureVideoAsync(new MediaPickerOptions());
					AttachmentType = AttachmentField.AttachmentTypeEnum.Video;

					Attachment = await Attachment.LoadPhotoAsync();
				}

				// Removing resets the type to None, which UpdateUI turns back into the
				// no-attachment text.
				if (action == Localization.ImagePickerMenu.Remove)
				{
					Attachment = null;
					AttachmentType = AttachmentField.AttachmentTypeEnum.None;
				}

				// Also runs after Cancel, when no branch matched, leaving the labels as they were.
				UpdateUI();
			}
			catch (System.Exception ex)
			{
				// A cancelled picker throws before UpdateUI runs, so the labels keep their
				// previous text.
				if (ex is System.Threading.Tasks.TaskCanceledException)
				{
					// Dont do anything if the user cancels the file selection.
					return;
				}
			}
		}

		protected virtual void UpdateUI()
		{
			switch (AttachmentType)
			{
				// Enum values other than these three leave both texts unchanged.
				default:
					break;
				case AttachmentField.AttachmentTypeEnum.None:
					AttachButton.Text = Localization.FeedbackPage.NoneAttachButtonText;
					AttachmentDescription.Text = Localization.FeedbackPage.NoneAttachmentDescriptionText;
					break;
				case AttachmentField.AttachmentTypeEnum.Image:
					AttachButton.Text = Localization.FeedbackPage.ImageAttachButtonText;
					AttachmentDescription.Text = Localization.FeedbackPage.ImageAttachmentDescriptionText;
					break;
				case AttachmentField.AttachmentTypeEnum.Video:
					AttachButton.Text = Localization.FeedbackPage.VideoAttachButtonText;
					AttachmentDescription.Text = Localization.FeedbackPage.VideoAttachmentDescriptionText;
					break;
			}
		}
	}
}
